using System;
using Asn1Codec;
namespace MelmeTro.AppOps
{
    ////<summary>
    /// A class that updates the users for the APIServer (the PUT of src/users.rsd).
    ///</summary>
    public partial class UpdateUser : MIRORELOperation
	{
		///<summary>
		/// Updates the user; newuser renames it. Inputs that are not given keep the stored values.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			string name = cxt.GetInput("user");
			if (StringUtil.IsNullOrEmpty(name)) {
				throw new MIRORELException("UpdateUser", "The username cannot be null or empty.");
			}
			UserAccount user = UserAccount.FindUserByName(cxt, name);
			if (user == null) {
				throw new MIRORELException("UpdateUser", "The user \"" + name + "\" does not exist.");
			}
			try
			{
				string newName = cxt.GetInput("newuser");
				user.SetNewUserName(StringUtil.IsNullOrEmpty(newName) ? user.GetUserName() : newName);
				string token = cxt.GetInput("authtoken");
				if (!StringUtil.IsNullOrEmpty(token)) {
					user.SetAuthToken(token);
				}
				if (cxt.GetInputCount("privileges") > 0) {
					user.SetMethod(new CreateUser().GetMethodString(cxt));
				}
				user.SetActive(StringUtil.ToBool(cxt.GetInput("active"), user.IsActive()));
				user.SetMaxRequest(StringUtil.ToInt(cxt.GetInput("maxrequest"), user.GetMaxRequest()));
				user.SetMaxConcurrent(StringUtil.ToInt(cxt.GetInput("maxconcurrent"), user.GetMaxConcurrent()));
				user.SetIsGroup(StringUtil.ToBool(cxt.GetInput("isgroup"), user.IsGroup()));
				UserAccount.UpdateUser(cxt, user);
				cxt.SetOutput("user", user.GetNewUserName());
				cxt.SetOutput("method", user.GetMethod());
				cxt.SetOutput("authtoken", user.GetAuthToken());
				cxt.SetOutput("active", StringUtil.BoolToString(user.IsActive()));
				cxt.SetOutput("maxrequest", StringUtil.RG(user.GetMaxRequest()));
				cxt.SetOutput("maxconcurrent", StringUtil.RG(user.GetMaxConcurrent()));
				cxt.SetOutput("isgroup", StringUtil.BoolToString(user.IsGroup()));
				cxt.PushItem();
			}
			catch (Exception e)
			{
				throw new MIRORELException("UpdateUser", MimeCodecException.GetExceptionText(e));
			}
		}

		///<summary>
		/// Return the info about the operation.
		///</summary>
		public string Info(){
			return "<mirorel:info desc='Updates the users.'>"
				+"<input name='user' description='The user identifier.' required='true'/>"
				+"<input name='newuser' description='The new user identifier.' />"
				+"<input name='authtoken' description='The authtoken of the user.' />"
				+"<input name='privileges#' description='The HTTP methods that are allowed for this user.' />"
				+"<input name='active' description='The user active state.' />"
				+"<input name='maxrequest' description='The Max request that are allowed for this user.' />"
				+"<input name='maxconcurrent' description='The Max concurrent that are allowed for this user.' />"
				+"<input name='isgroup' description='The user is group or not.' />"
				+"</mirorel:info>";
		}
	}
}
