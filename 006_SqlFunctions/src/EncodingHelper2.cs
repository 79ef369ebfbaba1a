/*
 * Encodes a string with the default encoding by passing a null charset, which
 * StringUtil.GetBytesWithCharset treats as no charset.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace SqlFunctions
{
    /// <summary>
    /// String Utilities.
    /// </summary>
	internal sealed class EncodingHelper2
	{
        public static byte[] GetDefaultBytes(string src)
        {
            return StringUtil.GetBytesWithCharset(src, null);
        }
	}
}
