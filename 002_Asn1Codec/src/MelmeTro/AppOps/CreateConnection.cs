using System;
using System.Linq;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using Asn1Codec;
namespace MelmeTro.AppOps {
	/// <summary>
	/// A class that creates the data connection for the APIServer.
	/// </summary>
	public class CreateConnection: MIRORELOperation {
		///<summary>
		/// Creates the operation.
		///</summary>
		/// <param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt) {
			// Check the connecionname  is null or not
			string name = cxt.GetInput("name");
			if (StringUtil.IsNullOrEmpty(name)) {
				throw new MIRORELException("CreateConnection", "The connection name cannot be null or empty.");
			}
			// When the provider is "other", the provider class input replaces the provider name
			// that gets stored and echoed.
			object provideName = cxt.GetInput("providerName");
			if (StringUtil.EqualsText((string)provideName, "other")) {
				provideName = cxt.GetInput("providerclass");
			}
			object connectionstring = cxt.GetInput("ConnectionString");
			ApiSession provider = DatabaseConnector.CreateStorage(cxt);
			try {
				provider.Open();
				TypedHashtable<string, string> connectionsRow = provider.Load("Connections");
				// Names are matched ignoring case, so "Sales" and "sales" count as the same
				// connection.
				ArrayListEnumerator connectionNames = StringUtil.Fl<string, string>(connectionsRow);
				while (connectionNames.HasNext()) {
					string connectionname = (string)connectionNames.Next();
					if (StringUtil.EqualsIgnoreCase(name, connectionname)) {
						//Existed connection name
						throw new MIRORELException("CreateConnection", "The data connection \"" + name + "\" already exists.");
					}
				}
				provider.Add("Connections", name, StringUtil.Join("|", new string[] { (string)provideName, (string)connectionstring }));
			} catch (Exception e) {
				throw new MIRORELException("CreateConnection", MimeCodecException.GetExceptionText(e));
			} finally {
				// CreateStorage runs before the try, so a failure there skips this finally; within
				// the try a failed Open still leads to Close.
				if (provider != null) {
					provider.Close();
				}
			}
			// Outputs are set only after the store is closed and only when no exception was
			// thrown, so a failed create pushes no item.
			cxt.SetOutput("name", name);
			cxt.SetOutput("providername", (string)provideName);
			// This reads "connectionString" with a capital S, a different key from the
			// "ConnectionString" read at the start.
			cxt.SetOutput("connectionstring", cxt.GetInput("connectionString"));
            cxt.PushItem();
		}

		///<summary>
		/// Returns the info that describes this operation's availability.
		///</summary>
		///<return>The info that describes this operation's availability.</return>
		public string Info(){
			string metaInfo = "<mirorel:info desc='Creates the data connections.'>" + "<input name='name' description='Name of the data connection.' required='true'/>" + "<input name='providerName' description='The name of ADO.NET provider for the data connection.' required='true'/>"+"<input name='connectionString' description='The connection string for the data connection' required='true'/>"+"</mirorel:info>";
			return metaInfo;
		}
	}
}
