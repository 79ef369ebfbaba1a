/*
 * Computes an Adler-32 running checksum. Update folds bytes into two sums kept modulo 65521, so
 * data may arrive over several calls before GetChecksum or GetChecksumBytes reads the combined
 * value.
 */
using System.Security;

namespace Asn1Codec
{
    internal sealed class Adler32Checksum : IBlockSource
    {
        internal int SumA;
        internal int SumB;
        internal int Modulus = 65521;

        public Adler32Checksum()
        {
            SumA = 1;
            SumB = 0;
        }

        public void Update(byte[] bs, int off, int len)
        {
            var num2 = off;
            while (num2 < off + len)
            {
                // Both sums are reduced after every byte, so SumA stays below 65521 and adding at
                // most 255 cannot overflow an int.
                SumA = (SumA + (bs[num2] & 0xff))%Modulus;
                SumB = (SumB + SumA)%Modulus;
                num2++;
            }
        }

        public long GetChecksum()
        {
            var num = (((long)SumB << 16) + SumA);
            return num;
        }

        public byte[] GetChecksumBytes()
        {
            var num = GetChecksum();
            var buffer = new byte[4];
            for (var i = 0; i < 4; i++)
            {
                // Big-endian output: SumB = 2 and SumA = 5 give 0x00020005, written as 00 02 00
                // 05.
                buffer[i] = (byte) ((num >> (24 - (8*i))) & 255);
            }
            return buffer;
        }
    }
}
