/*
 * Holds numeric error-code constants and an Adler-32 style running checksum that exposes its state
 * through the IChunkReader interface. Several constant pairs share a value: 202, 10280, 10281 and
 * 10282 each appear twice.
 */
namespace Asn1Codec
{
    using System;

    internal sealed class ErrorCodes
    {
        public const int ErrorCode143 = 143;
        public const int ErrorCode191 = 191;
        public const int ErrorCode192 = 192;
        public const int ErrorCode193 = 193;
        public const int ErrorCode194 = 194;
        public const int ErrorCode195 = 195;
        public const int ErrorCode196 = 196;
        public const int ErrorCode197 = 197;
        public const int ErrorCode198 = 198;
        /// <summary>
        /// Raised by SmimeEncoder when the first recipient has no certificate bytes.
        /// </summary>
        public const int ErrorEncryptionCertNotFound = 199;
        public const int ErrorCode201 = 201;
        public const int ErrorCode202 = 202;
        public const int ErrorCode202Alt = 202;
        public const int ErrorCode203 = 203;
        public const int ErrorCode204 = 204;
        public const int ErrorCode220 = 220;
        public const int ErrorCode221 = 221;
        /// <summary>
        /// Raised by SmimeEncoder when the signing identity has no native handle.
        /// </summary>
        public const int ErrorDigitalIdNotFound = 222;
        public const int ErrorCode223 = 223;
        public const int ErrorCode228 = 228;
        public const int ErrorCode432 = 432;
        public const int ErrorCode501 = 501;
        public const int ErrorCode614 = 614;
        public const int ErrorBase = 10000;
        public const int ErrorCode10273 = 10273;
        public const int ErrorCode10274 = 10274;
        public const int ErrorCode10275 = 10275;
        public const int ErrorCode10276 = 10276;
        public const int ErrorCode10283 = 10283;
        public const int ErrorCode10284 = 10284;
        public const int ErrorCode10279 = 10279;
        public const int ErrorCode10280 = 10280;
        public const int ErrorCode10281 = 10281;
        public const int ErrorCode10280Alt = 10280;
        public const int ErrorCode10281Alt = 10281;
        public const int ErrorCode10282 = 10282;
        public const int ErrorCode10282Alt = 10282;
        public const int ErrorCode10285 = 10285;
        public const int ErrorCode10286 = 10286;
        public const int ErrorCode10287 = 10287;
        public const int ErrorCode10288 = 10288;
    }
}
namespace Asn1Codec
{
    using System;

    using Convert = System.Convert;

    internal sealed partial class Adler32Checksum : IChunkReader
    {
        /// <summary>
        /// Running sums; each stays below Modulus because it is reduced after every byte, so the
        /// additions cannot overflow an int.
        /// </summary>
        internal int sumA;

        internal int sumB;

        internal int Modulus = 65521;

        public Adler32Checksum()
        {
            // Starting with A at 1 and B at 0 makes an empty input yield 1.
            this.sumA = 1;
            this.sumB = 0;
        }

        /// <summary>
        /// Folds e bytes of c starting at offset d. Each byte is added to A and the new A to B,
        /// both taken mod 65521. Calls accumulate, so data can arrive in chunks.
        /// </summary>
        public void ReadChunk(byte[] c, int d, int e)
        {
            for (int f = d;
                f < d + e;
                f++)
            {
                sumA =
                    (sumA + (c[f] & 255)) % Modulus;

                sumB =
                    (sumB + sumA) % Modulus;
            }
        }

        /// <summary>
        /// Packs B into the high 16 bits and A into the low ones. After the single byte 97, A and B
        /// are both 98, giving 0x00620062.
        /// </summary>
        public long GetChunkLength()
        {
            return ((Convert.ToInt64(this.sumB) << 16) + this.sumA);
        }

        public byte[] GetChunk()
        {
            long c =
                this.GetChunkLength();

            byte[] d = new byte[4];

            for (int f = 0;
                f < 4;
                f++)
            {
                // Writes the packed value big-endian, most significant byte first, so 0x00620062
                // becomes 00 62 00 62.
                d[f] = (byte)(c >> (24 - 8 * f) & 255L);
            }

            return d;
        }
    }
}
