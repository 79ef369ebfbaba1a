/*
 * Simulates a byte-addressed memory inside a char array, where each char holds one byte value and
 * every address is offset by BaseOffset, so that address BaseOffset maps to index 0. Multi-byte
 * values are stored little-endian, in 4-char groups for ReadLong/WriteLong and 2-char groups for
 * ReadShort/WriteShort. The array is 24 chars longer than the requested size, and the two
 * allocators hand out addresses in that tail: a node at the first char past size and a handle 12
 * chars later.
 */
namespace Ciphers {
    internal sealed class HeapMemory {
        private BlockDigest.TextBuffer buffer = new BlockDigest.TextBuffer();
        public HeapMemory(int size) {
            buffer.chars = new char[size + 12 + 12];
            // charCount keeps the caller's size so both allocators can find the tail slots past
            // it.
            buffer.charCount = size;
        }
        public HeapNodeView AllocateNode() {
            HeapNode node = new HeapNodeView(this, this.buffer.charCount + BaseOffset);
            return (HeapNodeView)node;
        }
        public HeapHandle AllocateHandle() {
            HeapHandle handle = new HeapHandle(this, this.buffer.charCount + BaseOffset + 12);
            return handle;
        }
        /// <summary>
        /// Addresses must already include BaseOffset; an address below BaseOffset or past the end
        /// of the array throws IndexOutOfRangeException.
        /// </summary>
        public char[] ReadChars(int address, int count) {
            char[] result = new char[count];
            for (int k = 0; k < count; k++) {
                result[k] = this.buffer.chars[address + k - BaseOffset];
            }
            return result;
        }
        public void WriteChars(int address, char[] values) {
            for (int k = 0; k < values.Length; k++) {
                this.buffer.chars[address + k - BaseOffset] = values[k];
            }
        }
        public char ReadChar(int address) {
            char value = this.buffer.chars[address - BaseOffset];
            return value;
        }
        public void WriteChar(int address, char value) {
            this.buffer.chars[address - BaseOffset] = value;
        }
        public long ReadLong(int address) {
            char b0 = ReadChar(address);
            char b1 = ReadChar(address + 1);
            char b2 = ReadChar(address + 2);
            char b3 = ReadChar(address + 3);
            // Because + binds tighter than &, the mask applies to the whole sum and turns the int,
            // which goes negative when b3 is 128 or more, into an unsigned 32-bit value; chars
            // 0x78, 0x56, 0x34, 0x12 give 0x12345678.
            long value = 4294967295L & (b3 << 24) + (b2 << 16) + (b1 << 8) + b0;
            return value;
        }
        /// <summary>
        /// Only the low 32 bits of value are stored, so ReadLong returns value modulo 2^32.
        /// </summary>
        public void WriteLong(int address, long value) {
            char b3 = (char)(value >> 24 & 255L);
            char b2 = (char)(value >> 16 & 255L);
            char b1 = (char)(value >> 8 & 255L);
            char b0 = (char)(value & 255L);
            WriteChar(address, b0);
            WriteChar(address + 1, b1);
            WriteChar(address + 2, b2);
            WriteChar(address + 3, b3);
        }
        public int ReadShort(int address) {
            char b0 = ReadChar(address);
            char b1 = ReadChar(address + 1);
            int value = 65535 & (b1 << 8) + b0;
            return value;
        }
        public void WriteShort(int address, int value) {
            char b1 = (char)(value >> 8 & 255);
            char b0 = (char)(value & 255);
            WriteChar(address, b0);
            WriteChar(address + 1, b1);
        }
        /// <summary>
        /// Copies count chars one at a time from low to high addresses, so when the target starts
        /// inside the source range, chars already copied are read again and the pattern repeats.
        /// </summary>
        public void CopyBlock(HeapHandle target, HeapHandle source, int count) {
            int sourceAddress = source.Y();
            int targetAddress = target.Y();
            for (int m = 0; m < count; m++) {
                this.buffer.chars[targetAddress + m - BaseOffset] = this.buffer.chars[sourceAddress + m - BaseOffset];
            }
        }
        /// <summary>
        /// With size 100, AllocateNode returns address BaseOffset + 100, which maps back to array
        /// index 100.
        /// </summary>
        public static int BaseOffset = 5439552;
    }
}
