using System;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

using System.Security.Cryptography;

namespace Asn1Codec
{
	public class NamespaceParser
	{
		public const string NamespaceXml = "<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";		
		/// <summary>
		/// A null input returns 0. Text that cannot be parsed raises mirorel:StrFormat with the value
		/// in the message.
		/// </summary>
		public static long ParseLong(string d)
		{
			if(d == null)
			{
				return 0;
			}
			try
			{
				return EvdeFen.Functions.TOSTRING.ParseLong<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(d, 208, '²'), 488, 'ǭ');
			}
			catch(Exception)
			{
				throw new MIRORELException("mirorel:StrFormat", "Error parsing long value ["+d+"]");
			}
		}
		/// <summary>
		/// Returns the fallback for null or unparseable input instead of throwing.
		/// </summary>
		public static long ParseLongOrDefault(string d, long e)
		{
			if(d == null)
			{
				return e;
			}
			try
			{
				return EvdeFen.Functions.TOSTRING.ParseLong<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(d, 783, 'ͭ'), 213, 'Ð');
			}
			catch(Exception)
			{
				return e; // just return the default
			}
		}
	}
}
