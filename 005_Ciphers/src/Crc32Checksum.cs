namespace Ciphers {

    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) as used by zip, gzip and yEnc.
    /// </summary>
    internal sealed class Crc32Checksum : Checksum {

        private static readonly uint[] table = MakeTable();

        private uint crc = 0xFFFFFFFFu;

        private static uint[] MakeTable() {
            uint[] result = new uint[256];
            for (uint n = 0; n < 256; n++) {
                uint c = n;
                for (int k = 0; k < 8; k++) {
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                }
                result[n] = c;
            }
            return result;
        }

        // adds one byte (the low 8 bits of value)
        public void l(int value) {
            crc = table[(crc ^ (uint) value) & 0xFF] ^ (crc >> 8);
        }

        // adds count bytes of data from offset
        public void i(byte[] data, int offset, int count) {
            uint c = crc;
            for (int k = offset; k < offset + count; k++) {
                c = table[(c ^ data[k]) & 0xFF] ^ (c >> 8);
            }
            crc = c;
        }

        // the CRC of the bytes so far, in 0..2^32-1
        public long W() {
            return (long) (crc ^ 0xFFFFFFFFu);
        }

        public void Update(byte[] data, int offset, int count) {
            i(data, offset, count);
        }

        public long GetValue() {
            return W();
        }
    }
}
