/*
 * Builds keyed digests in the HMAC pattern with a 64-byte block: w turns a raw key into a 64-byte
 * block, and K combines that block with the inner and outer pad bytes around two hash passes. K
 * reads 64 key bytes, so its key should come from w. A generic helper also sets KeepAlive on an
 * HTTP request.
 */
using System;
using System.Data.Common;
using System.Web;
using System.Web.Security;
using System.Security.Cryptography;
using System.Web.Configuration;
using System.Net;
using System.Data.SqlTypes;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace kwo170n
{
    internal sealed class HmacCalculator
    {
        public HmacCalculator()
        {
        }

        /// <summary>
        /// 54 and 92 are the standard HMAC inner and outer pad bytes (0x36 and 0x5C).
        /// </summary>
        private const int BlockSize = 64;
        private const int InnerPadByte = 54;
        private const int OuterPadByte = 92;

        /// <summary>
        /// Indexes key[0] through key[63], so a key shorter than 64 bytes throws
        /// IndexOutOfRangeException; w always returns exactly 64 bytes.
        /// </summary>
        internal static byte[] K(System.Security.Cryptography.HashAlgorithm algorithm, byte[] key, byte[] message)
        {
            object innerKey = new byte[BlockSize];
            for (int index = 0; index < BlockSize; index++)
                (innerKey as byte[])[index] = (byte)(key[index] ^ InnerPadByte);
            object outerKey = new byte[BlockSize];
            for (int index = 0; index < BlockSize; index++)
                ((byte[])outerKey)[index] = (byte)(key[index] ^ OuterPadByte);
            // Sized for the 64-byte inner pad plus the message, so a 10-byte message gives 74
            // bytes.
            Array innerData = new byte[BlockSize + message.Length];
            E.T(innerKey as byte[], 0, (object)innerData as byte[], 0, BlockSize);
            E.T(message, 0, (byte[])(object)innerData, BlockSize, message.Length);
            object innerHash = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(algorithm, (byte[])(object)innerData, 534, 512);
            // Sized for the outer pad plus the inner digest, so a 20-byte digest gives 84 bytes.
            object outerData = new byte[BlockSize + (innerHash as byte[]).Length];
            E.T(outerKey as byte[], 0, (byte[])outerData, 0, BlockSize);
            E.T(innerHash as byte[], 0, outerData as byte[], BlockSize, ((byte[])innerHash).Length);
            return ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(algorithm, (byte[])outerData, 823, 801);
        }

        internal static byte[] w(System.Security.Cryptography.HashAlgorithm algorithm, byte[] key)
        {
            // Only keys longer than 64 bytes pass through ComputeHashProxy.t here; a key of
            // exactly 64 bytes skips it.
            if (key.Length > BlockSize)
            {
                key = ComputeHashProxy.t<System.Security.Cryptography.HashAlgorithm>(algorithm, key, 530, 516);
            }
            // A new byte array starts zero-filled, so any positions not written from the key stay
            // zero.
            object padded = new byte[BlockSize];
            E.T(key, 0, padded as byte[], 0, MathMinProxy.j(BlockSize, key.Length, 854, 804));
            return (byte[])padded;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct i
        {
            internal byte[] x;
        }

        internal static void J<T0>(T0 request, bool keepAlive, int first, short second) where T0 : System.Net.HttpWebRequest
        {
            request.KeepAlive = keepAlive;
        }
    }
}
