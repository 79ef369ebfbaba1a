namespace Asn1Codec
{
    /// <summary>
    /// CRC-32 (polynomial 0xEDB88320, as in zip, gzip and yEnc) over the bytes given so far.
    /// </summary>
    internal sealed partial class Crc32Algorithm
    {
        private static readonly uint[] Table = BuildTable();
        private uint crc = 0xFFFFFFFFu;

        private static uint[] BuildTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        /// <summary>One CRC step over a byte, without the initial and final inversion (the zip cipher's key update).</summary>
        public static uint ComputeStep(uint crc, byte value)
        {
            return Table[(crc ^ value) & 0xFF] ^ (crc >> 8);
        }

        public void UpdateByte(int value)
        {
            this.crc = ComputeStep(this.crc, (byte)value);
        }

        public void AppendBytes(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                this.crc = ComputeStep(this.crc, buffer[i]);
            }
        }

        public void A(byte[] buffer, int offset, int count)
        {
            this.AppendBytes(buffer, offset, count);
        }

        public void Update(byte[] buffer, int offset, int count)
        {
            this.AppendBytes(buffer, offset, count);
        }

        public long GetCurrentHash()
        {
            return (long)(this.crc ^ 0xFFFFFFFFu);
        }

        public long GetValue()
        {
            return this.GetCurrentHash();
        }

        /// <summary>The CRC as 4 big-endian bytes.</summary>
        public byte[] GetDigest()
        {
            uint value = this.crc ^ 0xFFFFFFFFu;
            return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }

        public void Reset()
        {
            this.crc = 0xFFFFFFFFu;
        }
    }
}
