using System;
using System.Data.Common;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Caching;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class CacheKeywordHandler
	{
		internal static byte[] GetEncodedBytes<T0, T1>(T1 encoding, T0 text, int key1, int key2) where T0 : class where T1 : System.Text.Encoding
		{
			return encoding.GetBytes((string)(object)text);
		}
	}
}
