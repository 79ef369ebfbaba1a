/*
 * Imports user accounts into the user database from a text file with one user name per line, then
 * sets the counts of imported and failed rows as outputs. Inputs supply the privilege (default
 * GET), the active flag, the request limits, the group flag and the database connection, and the
 * connection falls back to DatabaseConnector values when absent. The file is read whole and split
 * into lines. Each line that is neither empty nor a comment becomes a UserAccount with a freshly
 * generated token. A failure on one line is counted and does not stop the others.
 */
using System;
using System.Security;
using System.IO;
using MelmeTro;
using MelmeTro.Formatters;
using System.Collections.Generic;
using System.Xml.Serialization;
namespace MelmeTro.AppOps
{
#pragma warning disable 1591, 1574, 618, 114
	public partial class ImportUsers : MelmeTro.MIRORELOperation

	{
		public void Exec(MelmeTro.MIRORELContext context)
		{
			string userlist = context.GetInput("UserList");
			string privilege = context.GetInput("privileges");
			// The "privileges" input is preferred, and "Privilege" is read only when it is empty.
			if(Asn1Codec.StringUtil.IsNullOrEmpty(privilege)) privilege = context.GetInput("Privilege");
			string activeState = context.GetInput("Active");
			string maxrequest = context.GetInput("maxRequest");
			string maxconcurrent = context.GetInput("maxConcurrent");
			string isgroup = context.GetInput("isgroup");
			string user_string = context.GetInput("appUser");
			string user_provider = context.GetInput("appUserProvider");
			bool verbose = Asn1Codec.StringUtil.ToBool(context.GetInput("verboseMode"), false);
			int successfulImports = 0;
			int failedImports = 0;
			if(Asn1Codec.StringUtil.IsNullOrEmpty(privilege))
			{
				privilege = "GET";
			}
			if(Asn1Codec.StringUtil.IsNullOrEmpty(user_string))
            {
				user_string = Asn1Codec.DatabaseConnector.BuildConnectionString("www/app_data", "app_users.db");
            }
			if(Asn1Codec.StringUtil.IsNullOrEmpty(user_provider))
            {
				user_provider = Asn1Codec.DatabaseConnector.GetProviderName();
			}
			// The list is checked before connecting, so a missing file fails without touching the
			// database.
			if(!Asn1Codec.StringUtil.FileExists(userlist))
			{
				throw new MelmeTro.MIRORELException("ImportUsers", "User List does not exist");
			}
			try{
				// Any failure while switching the user connection is reported with the connection
				// string in the message.
				Asn1Codec.ServerBootstrap.SetUsersConnection(user_provider, user_string);
			}catch(System.Exception){
				throw new MelmeTro.MIRORELException("ImportUsers", "Error establishing connection with User database: " + user_string); 
			}

			try
			{
				//Read CSV line by line
				string usrList = Asn1Codec.StringUtil.Q(userlist);
				
				// Lines are split on LF and any trailing CR is removed, so CRLF and LF files both work.
				string[] users = Asn1Codec.StringUtil.Split(usrList, "\n");
				string row = "";
				for(int i = 0; i < users.Length; i++)
				{
					row = Asn1Codec.StringUtil.Replace(users[i], "\r", "");
					//check for empty rows & comments
					if(Asn1Codec.StringUtil.IsNullOrEmpty(row) || row[0] == '#') continue;
					
					// Remove any quotes from CSV export
					row = Asn1Codec.StringUtil.Replace(row, "\"", "");
					
					//Generate random password
					object args = context.GetService("language.service");
					MelmeTro.MIRORELLanguageService la = (MelmeTro.MIRORELLanguageService)args;
					// Each row gets its own random text from the language service's randomtext
					// format, and that text is stored as the account's auth token.
					string randomizer = la.Format("randomtext", new string[]{""}, new string[]{"20"});
					
					try
					{
						Asn1Codec.UserAccount user = new Asn1Codec.UserAccount();
						// The whole cleaned row becomes the user name; no columns are split, so a
						// row containing commas keeps them in the name.
						user.SetUserName(row);
						user.SetAuthToken(randomizer);
						user.SetActive(Asn1Codec.StringUtil.ToBool(activeState, true));
						user.SetMethod(privilege);
						// Empty or unparsable limits go through ToInt with default -1.
						user.SetMaxRequest(Asn1Codec.StringUtil.ToInt(maxrequest, -1));
						user.SetMaxConcurrent(Asn1Codec.StringUtil.ToInt(maxconcurrent, -1));
						// Imported accounts are marked as groups only when isgroup parses as true.
						user.SetIsGroup(Asn1Codec.StringUtil.ToBool(isgroup, false));
						Asn1Codec.UserAccount.InsertUser(context, user);
						successfulImports++;
						if(verbose)
						{
							System.IO.TextWriter fo = Asn1Codec.BlockCipher3.GetOutputWriter(999, 1020);
							fo.WriteLine("Created User: " + row);
						}
					}
					catch(System.Exception ex)
					{
						// A per-row error is counted and, in verbose mode, written out, and the
						// loop then carries on with the next row.
						failedImports++;
						if(verbose)
						{
							System.IO.TextWriter fo = Asn1Codec.BlockCipher3.GetOutputWriter(57, 34);
							fo.WriteLine("Error creating user: " + row);
							fo.WriteLine(Asn1Codec.MimeCodecException.GetExceptionText(ex));
						}
					}
				}
			}
			catch(MelmeTro.MIRORELException ex)
			{
				// Only MIRORELException is rewrapped here; any other exception from reading or
				// splitting the file leaves without the outputs being set.
				throw new MelmeTro.MIRORELException("ImportUsers", Asn1Codec.MimeCodecException.GetExceptionText(ex));
			}
			// The counts are set only when the whole loop completes, and PushItem is called after
			// both are set.
			context.SetOutput("successfulImports", successfulImports.ToString());
			context.SetOutput("failedImports", failedImports.ToString());
			context.PushItem();
		}

		/// <summary>
		/// Returns a fixed XML string that describes the operation's inputs and outputs.
		/// </summary>
		public string Info()
		{
			object allinfo = "<mirorel:info desc=\'Imports users from a CSV file.\'><input name=\'userlist\' description=\'The list of users to be imported.\' required=\'true\'/><input name=\'domain\' description=\'The domain of users to be imported.\' /><input name=\'privileges\' description=\'The HTTP methods that are allowed for imported users.\' default=\'GET\'/><input name=\'active\' description=\'The user active state.\' default=\'True\'/><input name=\'maxrequest\' description=\'The Max request that are allowed for this user.\' /><input name=\'maxconcurrent\' description=\'The Max concurrent that are allowed for this user.\' /><input name=\'isgroup\' description=\'The user is group no not.\' /><input name=\'appUser\' description=\'The database connection string to import users.\' /><input name=\'appUserProvider\' description=\'The database provider to import users.\' /><output name=\'successfulImports\' description=\'The number of succesfully imported users.\' /><output name=\'failedImports\' description=\'The number of failed imported users.\' /></mirorel:info>";
			
			return (string)allinfo;
		}
	}
#pragma warning restore 1591
}
