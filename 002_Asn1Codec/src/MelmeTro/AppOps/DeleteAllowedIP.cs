/*
 * Removes one IP address from the comma-separated trustedip setting stored under Application. Exec
 * opens the storage and rewrites that setting with the value GetDeleteValue builds, but only when
 * the setting exists; otherwise nothing is written. Any failure is rethrown tagged DeleteIPs, and
 * the storage is closed in every case.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using MelmeTro.includes;
using EvdeFen.Sql;
using Asn1Codec;
namespace MelmeTro.AppOps
{
	////<summary>
	/// A class that deletes the IP for the APIServer.
	///</summary>
	public class DeleteAllowedIP : MIRORELOperation
	{
		///<summary>
		/// Deletes the IP address from the trusted IPs.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			#region
			object ipaddress = cxt.GetInput("ipaddress");
			ApiSession provider = DatabaseConnector.CreateStorage(cxt);
			try
			{
			#endregion
				provider.Open();
				TypedHashtable<string, string> appSsetings = provider.Load("Application");
				if (appSsetings.ContainsKey("trustedip"))
				{
					provider.Update("Application", "trustedip", GetDeleteValue(appSsetings.Get2("trustedip"), (string)ipaddress));
				}
			#region
			}
			catch (Exception ex)
			{
				throw new MIRORELException("DeleteIPs", MimeCodecException.GetExceptionText(ex));
			}
			finally 
			{
				provider.Close();
			}
			#endregion		
		}

		/// <summary>
		/// Rebuilds the list without the entries that equal input, compared case-sensitively, so
		/// every matching duplicate is dropped. For example, "a,b,a" with input a gives "b", and
		/// "a" with input a gives "".
		/// </summary>
		private string GetDeleteValue(string trustedip, string input)
		{
			TextBuilder res = new TextBuilder();
			string[] ipArray = StringUtil.Split(trustedip, true, ",");
			int resIndex = 0;
			if (ipArray != null && ipArray.Length > 0)
			{
				// With a single entry, the original trustedip string is kept whole when it differs
				// from input.
				if (ipArray.Length == 1)
				{
					if (string.Equals(ipArray[0],input) != true)
					{
						res.Append(trustedip);
					}
				}
				else
				{
					for (int index = 0; index < ipArray.Length; index++)
					{
						if (string.Equals(input, ipArray[index]) != true)
						{
							// resIndex counts the entries kept so far, so commas go only between
							// kept entries and never before the first.
							if (resIndex == 0)
							{
								res.Append(ipArray[index]);
							}
							else
							{
								res.Append(",").Append(ipArray[index]);
							}
							resIndex++;
						}
					}
				}
			}
			object result = res.ToString();
			return (string)result;
		}
		
		///<summary>
		/// Returns the info that describes this operation's availability.
		///</summary>
        public string Info()
        {
            object metaInfo = "<mirorel:info desc='Delete the IP address.'>"
                + "<input name='ipaddress' description='The IP address.' required='true'/>"
                + "</mirorel:info>";
            return (string)metaInfo;
        }
	}
}
