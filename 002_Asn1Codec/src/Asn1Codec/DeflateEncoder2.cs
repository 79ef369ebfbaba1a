/*
 * Collects literals and matches for one DEFLATE block and writes that block with dynamic Huffman
 * codes. AddLiteral and AddMatch store entries in parallel buffers and count symbol frequencies.
 * When either reports the 16384-entry buffer full, Flush must be called. Flush builds the
 * literal/length, distance and code-length trees, writes the block header and trees, and then
 * replays the buffer as codes with extra bits. Reset clears the trees and the buffer before the
 * next block.
 */
namespace Asn1Codec
{
    internal sealed class DeflateEncoder2
    {
        public DeflateEncoder2()
        {
            // Order in which Flush sends the code-length tree's 3-bit lengths; zero-length entries
            // at the end of this order can be left out.
            this.CodeLengthOrder[0] = 16;
            this.CodeLengthOrder[1] = 17;
            this.CodeLengthOrder[2] = 18;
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
            this.CodeLengthOrder[16] = 14;
            this.CodeLengthOrder[17] = 1;
            this.CodeLengthOrder[18] = 15;
            // 286 literal/length symbols and 30 distance symbols, both limited to 15-bit codes.
            // The code-length alphabet has 19 symbols limited to 7 bits.
            this.LiteralLengthTree = new DynamicHuffmanTree(286, 15);
            this.DistanceTree = new DynamicHuffmanTree(30, 15);
            this.CodeLengthTree = new HuffmanTree5(19, 7);
            this.literals = new byte[16384];
            this.distances = new short[16384];
            this.bufferCount = 0;
        }

        /// <summary>
        /// Needed between blocks, because Flush leaves frequencies, code lengths and the buffer as
        /// they were.
        /// </summary>
        public void Reset()
        {
            this.LiteralLengthTree = new DynamicHuffmanTree(286, 15);
            this.DistanceTree = new DynamicHuffmanTree(30, 15);
            this.CodeLengthTree = new HuffmanTree5(19, 7);
            for (int i = 0; i < 16384; i++)
            {
                this.literals[i] = 0;
                this.distances[i] = 0;
            }
            this.bufferCount = 0;
        }

        /// <summary>
        /// Maps a match length minus 3 (0-255) to a literal/length symbol; each halving of d needed
        /// to bring it below 8 moves four codes on. Example: 8 (length 11) halves once to 4, giving
        /// 261 + 4 = 265. 255 (length 258) is special-cased to 285.
        /// </summary>
        private int GetLengthCode(int d)
        {
            int result;
            if (d == 255)
            {
                result = 285;
            }
            else
            {
                int num = 257;
                while (d >= 8)
                {
                    num += 4;
                    d >>= 1;
                }
                result = num + d;
            }
            return result;
        }

        /// <summary>
        /// Maps a distance of 1 or more to a distance symbol. It narrows d - 1 with shifts of 8, 4,
        /// 2 and 1 bits, adding two codes per bit shifted. Example: distance 5 gives d = 4, then 2
        /// + 2 = 4.
        /// </summary>
        private int GetDistanceCode(int d)
        {
            d--;
            int num = 0;
            if (d > 511)
            {
                num += 16;
                d >>= 8;
            }
            if (d > 31)
            {
                num += 8;
                d >>= 4;
            }
            if (d > 7)
            {
                num += 4;
                d >>= 2;
            }
            if (d > 3)
            {
                num += 2;
                d >>= 1;
            }
            return num + d;
        }

        /// <summary>
        /// Stores a literal byte with distance 0, which is how Flush tells literals apart. Returns
        /// true when the buffer is full; the caller must flush and reset before adding again.
        /// </summary>
        public bool AddLiteral(int d)
        {
            this.literals[this.bufferCount] = (byte)d;
            this.distances[this.bufferCount] = 0;
            this.bufferCount++;
            this.LiteralLengthTree.Frequencies[d]++;
            return this.bufferCount == 16384;
        }

        /// <summary>
        /// d is the match length, stored minus 3 so lengths up to 258 fit a byte. e is the distance
        /// and must be nonzero to be told apart from a literal. A distance of 32768 wraps to a
        /// negative short and is recovered by the mask in Flush.
        /// </summary>
        public bool AddMatch(int d, int e)
        {
            this.literals[this.bufferCount] = (byte)(d - 3);
            this.distances[this.bufferCount] = (short)e;
            this.bufferCount++;
            this.LiteralLengthTree.Frequencies[this.GetLengthCode(d - 3)]++;
            this.DistanceTree.Frequencies[this.GetDistanceCode(e)]++;
            return this.bufferCount == 16384;
        }

        public void Flush(BitWriter d, bool e)
        {
            int num = 4;

            // Counts the end-of-block symbol written after the buffer, so that it receives a code.
            this.LiteralLengthTree.Frequencies[256]++;

            this.LiteralLengthTree.BuildCodes();
            this.DistanceTree.BuildCodes();
            this.LiteralLengthTree.BuildCodeLengthSymbols();
            this.DistanceTree.BuildCodeLengthSymbols();
            // The run-length coded lengths of both trees feed the code-length tree's frequencies,
            // so that tree is built last.
            this.LiteralLengthTree.CountFrequencies(this.CodeLengthTree);
            this.DistanceTree.CountFrequencies(this.CodeLengthTree);
            this.CodeLengthTree.BuildCodes();
            // Finds the last position in CodeLengthOrder with a nonzero length. num ends as that
            // position plus one, and never below 4, because the header field stores num - 4.
            for (int num2 = this.CodeLengthOrder.Length - 1; num2 > num; num2--)
            {
                if (this.CodeLengthTree.CodeLengths[this.CodeLengthOrder[num2]] != 0)
                {
                    num = num2 + 1;
                }
            }
            // Block header: the final flag, block type 2, the symbol counts less 257 and less 1,
            // and the code-length count less 4.
            d.WriteBits(e ? 1 : 0, 1);
            d.WriteBits(2, 2);
            d.WriteBits(this.LiteralLengthTree.CountUsedSymbols() - 257, 5);
            d.WriteBits(this.DistanceTree.CountUsedSymbols() - 1, 5);
            d.WriteBits(num - 4, 4);
            for (int num3 = 0; num3 < num; num3++)
            {
                d.WriteBits((int)this.CodeLengthTree.CodeLengths[(int)this.CodeLengthOrder[num3]], 3);
            }
            this.LiteralLengthTree.WriteTree(d, this.CodeLengthTree);
            this.DistanceTree.WriteTree(d, this.CodeLengthTree);
            this.LiteralLengthTree.AttachWriter(d);
            this.DistanceTree.AttachWriter(d);
            // A zero distance means a literal. Otherwise the stored length-minus-3 and the
            // distance are turned back into symbols plus extra bits.
            for (int i = 0; i < this.bufferCount; i++)
            {
                if (this.distances[i] == 0)
                {
                    this.LiteralLengthTree.WriteSymbol((this.literals[i] & byte.MaxValue));
                }
                else
                {
                    int k = (int)this.literals[i] & 255;
                    int n = (int)this.distances[i] & 65535;
                    int o = this.GetLengthCode(k);
                    int p = this.GetDistanceCode(n);
                    this.LiteralLengthTree.WriteSymbol(o);
                    if (o >= 261 && o <= 284)
                    {
                        // Length symbols 261-284 carry (o - 261) / 4 extra bits holding the low
                        // bits of the stored length; 265, for instance, carries 1 bit.
                        int q = (o - 261) / 4;
                        d.WriteBits(k & (1 << q) - 1, q);
                    }
                    this.DistanceTree.WriteSymbol(p);
                    if (p >= 4)
                    {
                        // Distance symbols from 4 up carry (p - 2) / 2 extra bits of distance - 1;
                        // symbol 4 carries 1 bit.
                        int r = (p - 2) / 2;
                        d.WriteBits(n - 1 & (1 << r) - 1, r);
                    }
                }
            }
            this.LiteralLengthTree.WriteSymbol(256);
        }

        public const int BufferSize = 16384;

        internal DynamicHuffmanTree LiteralLengthTree;

        internal DynamicHuffmanTree DistanceTree;

        internal HuffmanTree5 CodeLengthTree;

        internal byte[] literals;

        internal short[] distances;

        internal int bufferCount;

        internal byte[] CodeLengthOrder = new byte[19];
    }
}
