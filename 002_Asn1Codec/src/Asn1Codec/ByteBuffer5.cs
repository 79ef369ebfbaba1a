/*
 * Simulates a little-endian byte memory inside a char array, addressed by absolute values that
 * begin at BaseOffset. Every access subtracts BaseOffset to get the array index, so an address
 * below BaseOffset, or at or past BaseOffset plus the array length, throws
 * IndexOutOfRangeException. Multi-byte values store their low byte at the lowest address.
 */
namespace Asn1Codec
{
    internal sealed class ByteBuffer5
    {
        public static int BaseOffset = 5439552;
        private ProviderLimits.ValueHolder capacity = new ProviderLimits.ValueHolder();
        private char[] data;

        public ByteBuffer5(int size)
        {
            // Two 12-cell areas follow the size cells. CreateReader starts at the first one
            // (capacity + BaseOffset) and CreateWriter at the second one, 12 cells further on.
            this.data = new char[size + 12 + 12];
            this.capacity.Value = size;
        }

        public BufferReader CreateReader()
        {
            return new BufferReader(this, this.capacity.Value + ByteBuffer5.BaseOffset);
        }

        public BufferWriter CreateWriter()
        {
            return new BufferWriter(this, this.capacity.Value + ByteBuffer5.BaseOffset + 12);
        }

        public char[] ReadBytes(int offset, int count)
        {
            char[] result = new char[count];
            for (int i = 0; i < count; i++)
            {
                result[i] = this.data[offset + i - ByteBuffer5.BaseOffset];
            }
            return result;
        }

        public void WriteBytes(int offset, char[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                this.data[offset + i - ByteBuffer5.BaseOffset] = bytes[i];
            }
        }

        public char ReadByte(int offset)
        {
            return this.data[offset - ByteBuffer5.BaseOffset];
        }

        public void WriteByte(int offset, char value)
        {
            this.data[offset - ByteBuffer5.BaseOffset] = value;
        }

        public long ReadUInt32(int offset)
        {
            char b0 = this.ReadByte(offset);
            char b1 = this.ReadByte(offset + 1);
            char b2 = this.ReadByte(offset + 2);
            char b3 = this.ReadByte(offset + 3);
            // The bytes are assembled little-endian and the result is masked to 32 bits, so a high
            // byte of 128 or more stays positive. Cells 0x78, 0x56, 0x34, 0x12 give 0x12345678,
            // and cells 0, 0, 0, 0x80 give 2147483648 rather than a negative number.
            return 4294967295L & (long)(((int)b3 << 24) + ((int)b2 << 16) + ((int)b1 << 8) + b0);
        }

        public void WriteUInt32(int offset, long value)
        {
            // Only the low 8 bits of each part are stored, so any bits of value above bit 31 are
            // dropped.
            char b3 = (char)(value >> 24 & 255L);
            char b2 = (char)(value >> 16 & 255L);
            char b1 = (char)(value >> 8 & 255L);
            char b0 = (char)(value & 255L);
            this.WriteByte(offset, b0);
            this.WriteByte(offset + 1, b1);
            this.WriteByte(offset + 2, b2);
            this.WriteByte(offset + 3, b3);
        }

        public int ReadUInt16(int offset)
        {
            char b0 = this.ReadByte(offset);
            char b1 = this.ReadByte(offset + 1);
            return 65535 & ((int)b1 << 8) + (int)b0;
        }

        public void WriteUInt16(int offset, int value)
        {
            char b1 = (char)(value >> 8 & 255);
            char b0 = (char)(value & 255);
            this.WriteByte(offset, b0);
            this.WriteByte(offset + 1, b1);
        }

        /// <summary>
        /// Copies count cells from source's current address to target's, in ascending order. The
        /// two writers only supply positions; the data stays in this buffer.
        /// </summary>
        public void CopyBytes(BufferWriter target, BufferWriter source, int count)
        {
            int from = source.GetPosition();
            int to = target.GetPosition();
            for (int i = 0; i < count; i++)
            {
                this.data[to + i - ByteBuffer5.BaseOffset] = this.data[from + i - ByteBuffer5.BaseOffset];
            }
        }
    }
}
