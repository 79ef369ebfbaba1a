/*
 * Turns IsaacRandom's 32-bit outputs into a byte stream and folds caller bytes into its state.
 * Each word is split big-endian into four bytes. Unused bytes stay in buffer, and bufferUsed
 * counts how many of them are spent, so the next call takes those before drawing new words.
 */
namespace kwo170n
{
    using System;

    internal sealed class IsaacByteRandom : IsaacRandom
    {
        private byte[] buffer = new byte[4];
        private int bufferUsed;

        public IsaacByteRandom()
        {
        }

        public IsaacByteRandom(int[] seed) : base(seed)
        {
            this.bufferUsed = 0;
        }

        public void NextBytes(ref byte[] bytes)
        {
            int count;
            int offset;
            int length;
            byte[] word;
            if (bytes != null && bytes.Length != 0)
            {
                offset = 0;
                word = this.buffer;
                if (this.bufferUsed > 0)
                {
                    // count is the smaller of the bytes requested and the bytes left in buffer.
                    // Example: after a 6-byte request bufferUsed is 2, so a 3-byte request takes 2
                    // from buffer and 1 from a new word, leaving bufferUsed at 1.
                    count = (bytes.Length - offset) < (4 - this.bufferUsed) ? (bytes.Length - offset) : (4 - this.bufferUsed);
                    nFj.x<Array, Array>(this.buffer, this.bufferUsed, bytes, 0, count, 721, 641);
                    this.bufferUsed += count;
                    offset += count;
                }
                for (count = bytes.Length - offset; count > 0; count = bytes.Length - offset)
                {
                    WriteInt32(this.Next(), word, 0);
                    length = (count > 4) ? 4 : count;
                    nFj.x<Array, Array>(word, 0, bytes, offset, length, 38, 118);
                    offset += length;
                    this.bufferUsed += length;
                }
                this.buffer = word;
                // bufferUsed grows past 4 in the loop; mod 4 leaves 0 when the last word was fully
                // used.
                this.bufferUsed %= 4;
            }
        }

        public void AddSeed(byte[] bytes)
        {
            if (bytes != null && bytes.Length != 0)
            {
                // Rounds up to whole 4-byte words: 5 input bytes give 8 bytes and 2 seed words.
                byte[] padded = new byte[((bytes.Length + 3) / 4) * 4];
                nFj.x<Array, Array>(bytes, 0, padded, 0, bytes.Length, 945, 993);
                int[] words = new int[(bytes.Length + 3) / 4];
                for (int index = 0; index < words.Length; index++)
                {
                    words[index] |= ReadInt32(padded, index * 4);
                }
                this.Reseed(words);
            }
        }

        private static void WriteInt32(int n, byte[] p, int offset)
        {
            p[offset] = (byte) (n >> 0x18);
            p[offset + 1] = (byte) (n >> 0x10);
            p[offset + 2] = (byte) (n >> 8);
            p[offset + 3] = (byte) n;
        }

        private static int ReadInt32(byte[] p, int offset)
        {
            return ((((p[offset] << 0x18) | (p[offset + 1] << 0x10)) | (p[offset + 2] << 8)) | p[offset + 3]) & -1;
        }
    }
}
