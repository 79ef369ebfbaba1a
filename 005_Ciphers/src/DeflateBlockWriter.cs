/*
 * Collects one block of LZ77 output (literal bytes and length/distance pairs) and writes it as a
 * DEFLATE block with dynamic Huffman codes. AddLiteral and AddMatch append to parallel symbol and
 * distance buffers and count symbol frequencies in the literal/length and distance trees. They
 * return true once 16384 symbols are held, and the caller must then call WriteBlock. WriteBlock
 * builds all three code trees from those counts, writes the block header and code tables to a
 * BitBuffer, replays the buffered symbols and ends with symbol 256. Reset must follow each
 * WriteBlock so the next block starts with empty frequencies and a zero count.
 */
namespace Ciphers
{
    internal sealed class DeflateBlockWriter
    {
        public const int BufferSize = 0x4000;

        /// <summary>
        /// Fills CodeLengthOrder with the fixed DEFLATE order in which code-length code lengths are
        /// sent. It then creates a 286-symbol literal/length tree and a 30-symbol distance tree,
        /// both limited to 15-bit codes, and a 19-symbol code-length tree limited to 7 bits.
        /// </summary>
        public DeflateBlockWriter()
        {
            this.CodeLengthOrder[0] = 0x10;
            this.CodeLengthOrder[1] = 0x11;
            this.CodeLengthOrder[2] = 0x12;
            this.CodeLengthOrder[3] = 0;
            this.CodeLengthOrder[4] = 8;
            this.CodeLengthOrder[5] = 7;
            this.CodeLengthOrder[6] = 9;
            this.CodeLengthOrder[7] = 6;
            this.CodeLengthOrder[8] = 10;
            this.CodeLengthOrder[9] = 5;
            this.CodeLengthOrder[10] = 11;
            this.CodeLengthOrder[11] = 4;
            this.CodeLengthOrder[12] = 12;
            this.CodeLengthOrder[13] = 3;
            this.CodeLengthOrder[14] = 13;
            this.CodeLengthOrder[15] = 2;
            this.CodeLengthOrder[0x10] = 14;
            this.CodeLengthOrder[0x11] = 1;
            this.CodeLengthOrder[0x12] = 15;
            this.LiteralTree = new TreeEncoder(0x11e, 15);
            this.DistanceTree = new TreeEncoder(30, 15);
            this.CodeLengthTree = new HuffmanTree(0x13, 7);
            this.SymbolBuffer = new byte[0x4000];
            this.Distances = new short[0x4000];
            this.SymbolCount = 0;
        }

        /// <summary>
        /// Replaces the trees instead of clearing them, so the previous block's frequencies,
        /// lengths and codes are all discarded; the buffers are zeroed and the count goes back to
        /// 0.
        /// </summary>
        public void Reset()
        {
            this.LiteralTree = new TreeEncoder(0x11e, 15);
            this.DistanceTree = new TreeEncoder(30, 15);
            this.CodeLengthTree = new HuffmanTree(0x13, 7);
            for (int i = 0; i < 0x4000; i++)
            {
                this.SymbolBuffer[i] = 0;
                this.Distances[i] = 0;
            }
            this.SymbolCount = 0;
        }

        /// <summary>
        /// Maps a match length already reduced by 3 (0 to 255) to a literal/length symbol; each
        /// halving while the value is 8 or more moves four symbols up. For example 10 (length 13)
        /// halves once to 5, giving 257 + 4 + 5 = 266. The value 255 (length 258) is special-cased
        /// to 285.
        /// </summary>
        private int LengthCode(int length)
        {
            if (length == 0xff)
            {
                return 0x11d;
            }
            int num = 0x101;
            while (length >= 8)
            {
                num += 4;
                length = length >> 1;
            }
            return (num + length);
        }

        /// <summary>
        /// Maps a distance of 1 or more to one of the 30 distance symbols: it takes distance-1 and
        /// narrows it with shifts, adding 2 symbols for each bit removed. For example distance 5
        /// becomes 4, which is above 3, so 2 is added and 4 &gt;&gt; 1 = 2 is left, giving symbol
        /// 4. Distance 1 gives symbol 0.
        /// </summary>
        private int DistanceCode(int distance)
        {
            distance--;
            int num = 0;
            if (distance > 0x1ff)
            {
                num += 0x10;
                distance = distance >> 8;
            }
            if (distance > 0x1f)
            {
                num += 8;
                distance = distance >> 4;
            }
            if (distance > 7)
            {
                num += 4;
                distance = distance >> 2;
            }
            if (distance > 3)
            {
                num += 2;
                distance = distance >> 1;
            }
            return (num + distance);
        }

        /// <summary>
        /// Stores the byte with distance 0, which WriteBlock reads as the literal marker, and
        /// counts it in the literal tree. Returns true when the buffer is full; another add before
        /// WriteBlock and Reset would index past the 16384-entry arrays.
        /// </summary>
        public bool AddLiteral(int value)
        {
            this.SymbolBuffer[this.SymbolCount] = (byte) value;
            this.Distances[this.SymbolCount] = 0;
            this.SymbolCount++;
            this.LiteralTree.Frequencies[value]++;
            return (this.SymbolCount == 0x4000);
        }

        /// <summary>
        /// Stores length-3 in the byte buffer, so lengths 3 to 258 fit, and stores the distance in
        /// the short buffer. A distance of 0 would be taken for a literal. Both the length symbol
        /// and the distance symbol are counted so the trees reflect this match.
        /// </summary>
        public bool AddMatch(int length, int distance)
        {
            this.SymbolBuffer[this.SymbolCount] = (byte) (length - 3);
            this.Distances[this.SymbolCount] = (short) distance;
            this.SymbolCount++;
            this.LiteralTree.Frequencies[this.LengthCode(length - 3)]++;
            this.DistanceTree.Frequencies[this.DistanceCode(distance)]++;
            return (this.SymbolCount == 0x4000);
        }

        public void WriteBlock(BitBuffer writer, bool isFinal)
        {
            // Counts the end-of-block symbol 256, which is always written last. This also keeps
            // the literal tree's active count at 257 or more, so the header field written below is
            // never negative.
            this.LiteralTree.Frequencies[0x100]++;
            this.LiteralTree.BuildTree();
            this.DistanceTree.BuildTree();
            // Order matters: both trees' lengths must be run-length encoded and counted into the
            // code-length tree before that tree is built.
            this.LiteralTree.EncodeLengths();
            this.DistanceTree.EncodeLengths();
            this.LiteralTree.CountEncodedFrequencies(this.CodeLengthTree);
            this.DistanceTree.CountEncodedFrequencies(this.CodeLengthTree);
            this.CodeLengthTree.BuildTree();
            // Finds how many code-length entries to send in CodeLengthOrder order: one past the
            // last nonzero entry, and at least 4. The loop stops at the first nonzero entry it
            // finds, because num then exceeds i.
            int num = 4;
            for (int i = 0x12; i > num; i--)
            {
                if (this.CodeLengthTree.CodeLengths[this.CodeLengthOrder[i]] != 0)
                {
                    num = i + 1;
                }
            }
            // Block header: final flag, block type 2 (dynamic codes), literal count minus 257,
            // distance count minus 1, and code-length entry count minus 4.
            writer.WriteBits(isFinal ? 1 : 0, 1);
            writer.WriteBits(2, 2);
            writer.WriteBits(this.LiteralTree.CountActiveCodes() - 0x101, 5);
            writer.WriteBits(this.DistanceTree.CountActiveCodes() - 1, 5);
            writer.WriteBits(num - 4, 4);
            for (int j = 0; j < num; j++)
            {
                writer.WriteBits(this.CodeLengthTree.CodeLengths[this.CodeLengthOrder[j]], 3);
            }
            this.LiteralTree.WriteTree(writer, this.CodeLengthTree);
            this.DistanceTree.WriteTree(writer, this.CodeLengthTree);
            this.LiteralTree.SetWriter(writer);
            this.DistanceTree.SetWriter(writer);
            // Replays the buffer. Masking with 0xff and 0xffff undoes sign extension, so stored
            // lengths up to 255 and distances up to 32768 come back as unsigned values.
            for (int k = 0; k < this.SymbolCount; k++)
            {
                if (this.Distances[k] == 0)
                {
                    this.LiteralTree.WriteSymbol(this.SymbolBuffer[k] & 0xff);
                    continue;
                }
                int num3 = this.SymbolBuffer[k] & 0xff;
                int num4 = this.Distances[k] & 0xffff;
                int num5 = this.LengthCode(num3);
                int num6 = this.DistanceCode(num4);
                this.LiteralTree.WriteSymbol(num5);
                // Symbols 265 to 284 carry (symbol - 261) / 4 extra bits of the reduced length.
                // For 266 that is 1 bit, and a reduced length of 10 writes 10 & 1 = 0.
                if ((num5 >= 0x105) && (num5 <= 0x11c))
                {
                    int num7 = (num5 - 0x105) / 4;
                    writer.WriteBits(num3 & ((1 << num7) - 1), num7);
                }
                this.DistanceTree.WriteSymbol(num6);
                // Distance symbols from 4 up carry (symbol - 2) / 2 extra bits of distance-1.
                // Symbol 4 has 1 bit, so distance 5 writes 4 & 1 = 0.
                if (num6 >= 4)
                {
                    int num8 = (num6 - 2) / 2;
                    writer.WriteBits((num4 - 1) & ((1 << num8) - 1), num8);
                }
            }
            this.LiteralTree.WriteSymbol(0x100);
        }

        internal TreeEncoder LiteralTree;
        internal TreeEncoder DistanceTree;
        internal HuffmanTree CodeLengthTree;
        /// <summary>
        /// SymbolBuffer holds a literal byte or a match length minus 3, and Distances holds the
        /// match distance at the same index, or 0 for a literal.
        /// </summary>
        internal byte[] SymbolBuffer;
        internal short[] Distances;
        internal int SymbolCount;
        /// <summary>
        /// Indexes into CodeLengthTree.CodeLengths and gives the sequence in which its lengths are
        /// written.
        /// </summary>
        internal byte[] CodeLengthOrder = new byte[0x13];

        internal sealed class ChecksumTable
        {
            internal uint[] Values;
        }
    }
}
