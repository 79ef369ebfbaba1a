/*
 * An exception type carrying a numeric code and message, optionally wrapping an inner exception,
 * plus a helper that creates MD5 hashers.
 */
using System;
using System.IO;
using System.Web;

using MelmeTro;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class Md5HashException : OpmlException
    {
        internal Md5HashException(int code, string message) : base(code, message) { }
        internal Md5HashException(Exception inner, int code, string message) : base(inner, code, message) { }

        /// <summary>
        /// Each call returns a new disposable MD5 instance, which the caller owns.
        /// </summary>
        internal static MD5 CreateMd5Hasher(char selector, short offset)
        {
            return MD5.Create();
        }
    }
}
