/*
 * Wraps an RNGCryptoServiceProvider to fill buffers with random bytes and to draw bounded
 * integers, and also carries a byte-parsing helper.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using MelmeTro.OdataOps;

namespace Asn1Codec
{
    internal sealed class SecureRandom3
    {
        private Pipeline.RandomSource source;

        public SecureRandom3()
        {
            SecureRandom3 self = this;
            RNGCryptoServiceProvider rNGCryptoServiceProvider = new RNGCryptoServiceProvider();
            // The provider is kept in source and reused by every FillRandomBytes call.
            self.source.S = rNGCryptoServiceProvider;
        }

        public void FillRandomBytes(byte[] buffer)
        {
            GetTables.FillRandomBytes<RandomNumberGenerator>(source.S, buffer, 10, 't');
        }

        public int NextRandomInt(int max)
        {
            byte[] bytes = new byte[4];
            FillRandomBytes(bytes);
            // Four bytes form a big-endian value of which only the low 28 bits are kept, so the
            // value is never negative. Bytes 0, 0, 1, 5 give 261, and max 100 then returns 61.
            // Zero max throws DivideByZeroException.
            long value = ((long)(bytes[0] << 24) | (long)bytes[1] << 16 | (long)bytes[2] << 8 | bytes[3]) & 268435455;
            return (int)(value % max);
        }

        /// <summary>
        /// Passes text to byte.TryParse as a string; a T1 that is not a string becomes null, and
        /// the call then returns false.
        /// </summary>
        internal static bool TryParseByte<T0, T1>(T1 text, NumberStyles styles, T0 provider, ref byte value, char marker, int seed) where T0 : IFormatProvider where T1 : class
        {
            return byte.TryParse(text as string, styles, provider, out value);
        }
    }
}
