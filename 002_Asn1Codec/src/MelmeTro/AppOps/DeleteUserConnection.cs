using System;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using Asn1Codec;
namespace MelmeTro.AppOps
{
	////<summary>
	/// A class that deletes the user connections for the APIServer.
	///</summary>
	public class DeleteUserConnection: MIRORELOperation
	{
		///<summary>
		/// Deletes the user connections.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			// Names and connections are paired by position, so "a,b" with "x,y" deletes a.x and
			// b.y.
			string[] username = StringUtil.Split(cxt.GetInput("username"), true, ",");
			string[] connectionname = StringUtil.Split(cxt.GetInput("connectionname"), true, ",");
			// When either split returns null, the method returns without deleting or raising an
			// error.
			if (username != null && connectionname != null) {
				// Unequal counts throw before any delete, so a mismatched request removes nothing.
				if (username.Length != connectionname.Length) {
					throw new MIRORELException("DeleteUserConnection", "The username and connectionname are mismatch.");
				}
				for (int index = 0; index < username.Length; index++) {
					UserConnection userConn = new UserConnection();
					userConn.SetUserName(username[index]);
					userConn.SetConnectionName(connectionname[index]);
					UserConnection.Delete(cxt, userConn);
				}
			}
			
		}
		
		///<summary>
		/// Returns the info that describes this operation's availability.
		///</summary>
		public string Info()
		{
			string metaInfo = "<mirorel:info desc='Updates the user connection.'>"
				+"<input name='username' description='The user identifier.' required='true'/>"
				+"<input name='connectionname' description='The connection identifier.' required='true'/>"
				+"</mirorel:info>";
			return metaInfo;
		}
	}
}
