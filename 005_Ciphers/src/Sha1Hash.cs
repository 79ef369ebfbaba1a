/*
 * Binds the keyed hash base to the algorithm name "SHA1", with an optional key that defaults to
 * null. Two helpers return a Guid's 16 bytes and format one argument into a format string.
 */
using System;

namespace Ciphers
{
    internal sealed class Sha1Hash : KeyedHashBase
    {
        public Sha1Hash() : this(null) { }

        public Sha1Hash(byte[] b) : base("SHA1", b) { }

        internal static byte[] GuidBytes(ref Guid value, int key1, int key2)
        {
            return value.ToByteArray();
        }

        internal static string FormatText<TArg, TFormat>(TFormat format, TArg argument, int key1, short key2) where TFormat : class
        {
            return string.Format((string)(object)format, (object)argument);
        }
    }
}
