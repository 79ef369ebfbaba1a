using Asn1Codec;

namespace MelmeTro.AppOps
{
	/// <summary>
	/// Keeps a data connection in the settings store's Connections section, as
	/// "provider|connectionstring" under its name, as CreateConnection stores one.
	/// </summary>
	public class UpdateConnection
	{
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
