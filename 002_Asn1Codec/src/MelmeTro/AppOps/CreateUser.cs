/*
 * Creates one user account from the request inputs and echoes the stored values back as a single
 * output item. Exec first calls Exists, which throws when the name is empty or already taken, so
 * the creation block runs only after that check passes. Inside it, a value formatted by the
 * language service's randomtext format becomes the auth token, and GetMethodString joins the
 * privileges inputs into one method list. Any failure while building or inserting the user is
 * rethrown as a MIRORELException tagged CreateUser.
 */
using System;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using EvdeFen.Sql;
using MelmeTro.Formatters;
using Asn1Codec;
namespace MelmeTro.AppOps
{
    ////<summary>
    /// A class that creates the users for the APIServer.
    ///</summary>
    public class CreateUser:MIRORELOperation
	{
		///<summary>
		/// Creates the new user.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			if (Exists(cxt) != true) {
				// Create a new User.
				try
				{
					UserAccount user = new UserAccount();
					MIRORELLanguageService srv = (MIRORELLanguageService)(cxt.GetService("language.service"));
					IConvertible randomToken = srv.Format("randomtext", new string[]{""}, new string[]{"20"});
					user.SetUserName(cxt.GetInput("user"));
					user.SetAuthToken((string)randomToken);
					// The second argument of each conversion is its fallback value: active falls
					// back to true, matching the Info metadata, maxrequest and maxconcurrent fall
					// back to -1, and isgroup falls back to false.
					user.SetActive(StringUtil.ToBool(cxt.GetInput("active"), true));
					user.SetMethod(this.GetMethodString(cxt));
					user.SetMaxRequest(StringUtil.ToInt(cxt.GetInput("maxrequest"), -1));
					user.SetMaxConcurrent(StringUtil.ToInt(cxt.GetInput("maxconcurrent"), -1));
					user.SetIsGroup(StringUtil.ToBool(cxt.GetInput("isgroup"), false));
                    // The user is inserted before any output is set, so a failed insert sets no
                    // outputs and pushes no item.
                    UserAccount.InsertUser(cxt, user);
					cxt.SetOutput("user", user.GetUserName());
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
					// Only errors inside this try are wrapped here, so the empty-name and
					// duplicate-name exceptions from Exists reach the caller unchanged.
					throw new MIRORELException("CreateUser", MimeCodecException.GetExceptionText(e));
				}
			}
		}
		
		/// <summary>
		/// Never returns true; an empty name or a name already found by FindUserByName throws
		/// instead.
		/// </summary>
		private bool Exists(MIRORELContext cxt)
		{
			// check the username is null or not.
			string name = cxt.GetInput("user");
			if (StringUtil.IsNullOrEmpty(name)) {
				throw new MIRORELException("CreateUser", "The username cannot be null or empty.");
			}
			UserAccount user = UserAccount.FindUserByName(cxt, name);
			// check the username is exist or not.
			if (user != null) {
				throw new MIRORELException("CreateUser", "The user \"" + user.GetUserName() + "\" already exists.");
			}
			return false;
		}
		
		/// <summary>
		/// Copies each privileges input to the output at the same index and joins the values with
		/// commas, while a "*" stops the loop and replaces everything gathered so far. For example,
		/// GET, POST yields "GET,POST", but GET, *, POST yields "*" and echoes only GET and * as
		/// outputs. No privileges inputs yield "".
		/// </summary>
		internal string GetMethodString(MIRORELContext cxt)
		{
			string methods = "";
			string result = "";
			for (int index = 0; index < cxt.GetInputCount("privileges"); index++) {
				string temp =  cxt.GetInput("privileges", index);
				cxt.SetOutput("privileges", temp, index);
				if (string.Equals(temp, "*")){
					result = "*";
					break;
				}
				else
				{
					result = result + methods + temp;
					// methods is the separator, empty before the first entry and a comma
					// afterwards, so the list never starts with a comma.
					methods = ",";
				}
			}
			return result;
		}
		
		///<summary>
		/// Return the info about the operation.
		///</summary>
		///<return>The info that describes this operation's availability.</return>
		public string Info(){
			return "<mirorel:info desc='Creates the users.'>"
				+"<input name='user' description='The user identifier.' required='true'/>"
                    + "<input name='privileges#' description='The HTTP methods that are allowed for this user.' default='GET'/>"
				+"<input name='active' description='The user active state.' default='True'/>"
				+"<input name='maxrequest' description='The Max request that are allowed for this user.' />"
				+"<input name='maxconcurrent' description='The Max concurrent that are allowed for this user.' />"
				+"<input name='isgroup' description='The user is group or not.' />"
				+"</mirorel:info>";
		}
	}
}
