using Ciphers;
using Microsoft.Win32;
using System.Data.SqlTypes;
using System.Security.Cryptography;
using System.Text;
using System.Timers;
using System.Web;
using System.Xml.Schema;
using System;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;

namespace Ciphers
{
	internal sealed partial class DsaKeyReader
	{
		/// <summary>
		/// Converts the bytes only when (check2 ^ check1) equals 124; otherwise returns null.
		/// </summary>
		internal static byte[] ConvertBytes<T0, T1>(T1 sourceEncoding, T0 targetEncoding, byte[] bytes, int index, int count, short check1, int check2) where T0 : Encoding where T1 : Encoding
		{
			byte[] result = null;
			int num = 0;
			switch ((check2 ^ check1) - 124 ^ num)
			{
				case 0:
					result = Encoding.Convert(sourceEncoding, targetEncoding, bytes, index, count);
					break;
			}
			return result;
		}
	}
}
