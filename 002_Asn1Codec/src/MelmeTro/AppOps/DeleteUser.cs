using System;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using Asn1Codec;
namespace MelmeTro.AppOps
{
	////<summary>
	/// A class that deletes the users for the APIServer.
	///</summary>
	public class DeleteUser : MIRORELOperation
	{
		///<summary>
		/// Deletes the users.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			// Several users can be deleted at once by passing comma-separated names.
			string[] users = StringUtil.Split(cxt.GetInput("user"), true, ",");
			for (int index = 0; index < users.Length; index++) {
				// Only the username is set before the record is passed to DeleteUser.
				UserAccount user = new UserAccount();
				user.SetUserName(users[index]);
				UserAccount.DeleteUser(cxt, user);
			}
		}
		
		///<summary>
		/// Returns the info that describes this operation's availability.
		///</summary>
		public string Info()
		{
			return "<mirorel:info desc='Deletes the users.'>"
				+"<input name='user' description='The user identifier.' required='true'/>"
                    + "<input name='privileges#' description='The HTTP methods that are allowed for this user.' default='GET'/>"
				+"</mirorel:info>";
		}
	}
}
