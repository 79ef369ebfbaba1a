using Asn1Codec;

namespace MelmeTro.AppOps
{
	/// <summary>
	/// Keeps a data connection in the settings store's Connections section, as
	/// "provider|connectionstring" under its name, as CreateConnection stores one
	/// (the PUT of src/connectionInfo.rsd).
	/// </summary>
	public class UpdateConnection : MIRORELOperation
	{
		///<summary>
		/// Updates the data connection; a provider name of "other" stores the provider class, as CreateConnection does.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			string name = cxt.GetInput("name");
			string providerName = cxt.GetInput("providerName");
			if (StringUtil.EqualsText(providerName, "other")) {
				providerName = cxt.GetInput("providerclass");
			}
			string connectionString = cxt.GetInput("connectionString");
			SaveConnection(cxt, connectionString, providerName, name);
			cxt.SetOutput("name", name);
			cxt.SetOutput("providername", providerName);
			cxt.SetOutput("connectionstring", connectionString);
			cxt.PushItem();
		}

		///<summary>
		/// Returns the info that describes this operation's availability.
		///</summary>
		public string Info()
		{
			return "<mirorel:info desc='Updates the data connections.'>" + "<input name='name' description='Name of the data connection.' required='true'/>" + "<input name='providerName' description='The name of ADO.NET provider for the data connection.' required='true'/>" + "<input name='connectionString' description='The connection string for the data connection' required='true'/>" + "</mirorel:info>";
		}

		public static void SaveConnection(MIRORELContext context, string connectionString, string providerName, string connectionName)
		{
			if (StringUtil.IsNullOrEmpty(connectionName))
			{
				throw new MIRORELException("UpdateConnection", "The connection name cannot be null or empty.");
			}
			ApiSession storage = DatabaseConnector.CreateStorage(context);
			try
			{
				storage.Open();
				storage.Update("Connections", connectionName, StringUtil.Join("|", new string[] { providerName, connectionString }));
			}
			finally
			{
				storage.Close();
			}
		}
	}
}
