/*
 * Lists the addresses stored under the trustedip key of the Application record loaded from a
 * storage session, pushing one ipaddress item per entry. The session is opened inside the try and
 * closed in the finally, and any failure is rethrown as a MIRORELException.
 */
using System;
using MelmeTro;
using MelmeTro.includes;
using System.Collections;
using EvdeFen.Sql;
using Asn1Codec;
namespace MelmeTro.AppOps
{
	public class GetAllowedIPs : MIRORELOperation
	{
		public void Exec(MIRORELContext Context)
		{
			object _storage = DatabaseConnector.CreateStorage(Context);
			try
			{
				try
				{
					((ApiSession)_storage).Open();
					object _application = ((ApiSession)_storage).Load("Application");
					// A missing trustedip key, or a value that is not a string, ends the call with
					// no items.
					if (!uiInputBox_rst.HasKey<Hashtable, object>((TypedHashtable<string, string>)_application, "trustedip", 868, 859))
					{
						return;
					}
					object accolist;
					accolist = (_application as TypedHashtable<string, string>).Get2("trustedip");
					if (accolist as string == null)
					{
						return;
					}
					string[] _ips;
					// Each element of the StringUtil.gy result becomes its own output item; an
					// empty result produces none.
					_ips = StringUtil.gy((string)accolist, true, ",");
					if ((_ips is string[]) && (_ips.Length > 0))
					{
						int _i;
						_i = 0;
						while (_i < _ips.Length)
						{
							Context.SetOutput("ipaddress", _ips[_i]);
							Context.PushItem();
							_i++;
						}
					}
				}
				catch (Exception e)
				{
					throw new MIRORELException("getAllowedIPs", MimeCodecException.GetExceptionText(e));
				}
			}
			finally
			{
				((ApiSession)_storage).Close();
			}
		}
		public string Info()
		{
			return "<mirorel:info desc='Gets the IPs.'><output name='ipaddress' description='The IP address.'/></mirorel:info>";
		}
	}
}
