using System;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using MelmeTro.includes;
using EvdeFen.Sql;
using Asn1Codec;
namespace MelmeTro.AppOps{
////<summary>
/// A class that adds an allowed IP address for the APIServer.
///</summary>
	public class CreateAllowedIP : MIRORELOperation
	{
		///<summary>
		/// Adds the IP address to the trusted IPs.
		///</summary>
		///<param name="cxt">A MIRORELContext object.</param>
		public void Exec(MIRORELContext cxt)
		{
			#region
			ApiSession provider = DatabaseConnector.CreateStorage(cxt);
			provider.Open();
			try
			{
			#endregion
				// Comments are inserted above the numbered lines; the opening region calls Open
				// before the try, so a failed Open never reaches the Close in finally.
				string ipAddress = cxt.GetInput("ipaddress");
				string trustedip = null;
				TypedHashtable<string, string> appSettings = provider.Load("Application");
				// With no "trustedip" key, trustedip stays null and the value is later stored
				// through Add rather than Update.
				if (appSettings.ContainsKey("trustedip"))
				{
					trustedip = appSettings.Get2("trustedip");
				}
				// check the IP exist or not.
				if (Exists(trustedip, ipAddress) != true)
				{
					string value = null;
					if (StringUtil.IsNullOrEmpty(trustedip) != true)
					{
						value = ipAddress + "," + trustedip;
					}
					else
					{
						value = ipAddress;
					}
					// An existing but empty setting is updated rather than added, since the key is
					// already present.
					if(trustedip != null)
					{
						provider.Update("Application", "trustedip", value);
					}
						
					else
					{
						provider.Add("Application", "trustedip", value);
					}
						
					cxt.SetOutput("ipaddress", ipAddress);
                    cxt.PushItem();
				}
				
			#region
			}
			catch (Exception e)
			{
				// Every failure, including the duplicate and empty-input checks, reaches the
				// caller rewrapped under the "CreateAllowedIP" type.
				throw new MIRORELException("CreateAllowedIP", MimeCodecException.GetExceptionText(e));
			}
			finally
			{
				provider.Close();
			}
			#endregion
		}
		
		/// <summary>
		/// Check the ip address exist or not.
		/// </summary>
		/// <param name="trustedip">The trustedip.</param>
		/// <param name="ipAddress">The ip address.</param>
		/// <returns>true if ip address exist, otherwise return false.</returns>
		private bool Exists(string trustedip, string ipAddress)
		{
			// An empty address is rejected here, before any store is written.
			if (StringUtil.IsNullOrEmpty(ipAddress))
			{
				throw new MIRORELException("CreateAllowedIP", "IP address cannot be null or empty.");
			}
			if (StringUtil.IsNullOrEmpty(trustedip) !=true)
			{
				string[] ips = StringUtil.Split(trustedip, ",");
				for (int i = 0; i < ips.Length; i++)
				{
					// The comparison ignores case and compares whole comma-separated entries, so a
					// substring of a stored address does not count as a match.
					if (ByteConverter.EqualsOrdinalIgnoreCase(ipAddress, ips[i]))
					{
						throw new MIRORELException("CreateAllowedIP", "The IP \"" + ipAddress + "\" already exists");
					}
				}
			}
			return false;
		}
		
		///<summary>
		/// Return the available for this operation.
		///</summary>
		///<return>The info that describes this operation's availability.</return>
		public string Info()
		{
			string metaInfo = "<mirorel:info desc='Creates the IPs.'>" + "<input name='ipaddress' description='The IP Address.' required='true'/>" + "</mirorel:info>";
			return metaInfo;
		}
	}
}
