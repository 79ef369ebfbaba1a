/*
 * Adds a link between a user and a named connection, with an optional connection string, and
 * echoes the stored values as one output item. Exec first calls Exists, which throws on an empty
 * username or connectionname, or when UserConnection.Find already returns a row for that pair.
 * Only after that check is the record built, inserted through UserConnection.Insert and written
 * out. Insert errors are rethrown tagged CreateUserConnection, while the validation errors from
 * Exists pass through unwrapped.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using MelmeTro.Formatters;
using Asn1Codec;
namespace MelmeTro.AppOps
{
////<summary>
/// A class that creates the user connection for the APIServer.
///</summary>
	public class CreateUserConnection : MIRORELOperation
	{
		///<summary>
		/// Creates the new user connection.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			if (Exists(cxt) != true) {
				try
				{
					UserConnection userConn = new UserConnection();
					userConn.SetUserName(cxt.GetInput("username"));
					userConn.SetConnectionName(cxt.GetInput("connectionname"));
                    userConn.SetConnectionString(cxt.GetInput("connectionstring"));
					// Insertion comes before the outputs, so the echoed values are read back from
					// the record that was just stored.
					UserConnection.Insert(cxt, userConn);
					cxt.SetOutput("username", userConn.GetUserName());
					cxt.SetOutput("connectionname", userConn.GetConnectionName());
					cxt.SetOutput("connectionstring", userConn.GetConnectionString());
					cxt.PushItem();
				}
				catch (Exception e)
				{
					throw new MIRORELException("CreateUserConnection", MimeCodecException.GetExceptionText(e));
				}
			}
		}

		private bool Exists(MIRORELContext cxt)
		{
			object username = cxt.GetInput("username");
			IComparable<string> connectionname = (IComparable<string>)cxt.GetInput("connectionname");
			// Both values are tested as strings, so a missing input or an empty string for either
			// name fails here, before any lookup.
			if (StringUtil.IsNullOrEmpty(username as string) || StringUtil.IsNullOrEmpty(connectionname as string)) {
				throw new MIRORELException("CreateUserConnection", "The username or connectionname cannot be null or empty.");
			}
			// Find receives both names, and any non-null result counts as a duplicate of this
			// pair.
			object row = UserConnection.Find(cxt, username as string, (string)connectionname);
			if (row != null) {
                string type = "CreateUserConnection";
				// The message quotes the names read from the found row, e.g. The user connection
				// "u1"."c1" already exists.
				string[] messages = new string[]{
                    "The user connection \"",
                    ((UserConnection)row).GetUserName(),
                    "\".\"",
                    ((UserConnection)row).GetConnectionName(),
                    "\" already exists."
                };
				throw new MIRORELException(type, string.Concat(messages));
			}
			return false;
		}
		
		///<summary>
		/// Return the info about the operation.
		///</summary>
		///<return>The infomation that describes the operation.</return>
		public string Info(){
			return "<mirorel:info desc='Create the user connection.'>"
				+"<input name='username' description='The user identifier.' required='true'/>" 
				+"<input name='connectionname' description='The connection name.' required='true'/>"
				+"<input name='connectionstring' description='The connection string.'/>"
				+"<output name='username' description='The user identifier.'/>"
				+"<output name='connectionname' description='The connection name.'/>"
				+"<output name='connectionstring' description='The connection string.'/>"	
				+"</mirorel:info>";
		}
	}
}
