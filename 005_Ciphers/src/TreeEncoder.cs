/*
 * Extends HuffmanTree with the run-length form used to send a DEFLATE code-length table.
 * EncodeLengths turns CodeLengths into symbols 0 to 18 with extra bits, and
 * CountEncodedFrequencies adds those symbols to a code-length tree's counts. Once that tree is
 * built, WriteTree writes the symbols with its codes. These three calls must run in that order,
 * after BuildTree.
 */
namespace Ciphers
{
    internal sealed class TreeEncoder : HuffmanTree
    {
        internal byte[] EncodedLengths;
        internal int[] ExtraBits;
        internal int[] ExtraBitLengths;
        internal int EncodedCount = 0;

        public TreeEncoder(int symbolCount, int maxLength) : base(symbolCount, maxLength)
        {
            this.EncodedCount = 0;
        }

        /// <summary>
        /// Counts how many entries from start equal value, up to limit and the end of CodeLengths,
        /// stopping at the first mismatch.
        /// </summary>
        private int CountRun(int value, int start, int limit)
        {
            int num = 0;
            while ((start < base.CodeLengths.Length) && (num < limit))
            {
                int num2 = start;
                start = num2 + 1;
                if (base.CodeLengths[num2] != value)
                {
                    break;
                }
                num++;
            }
            return num;
        }

        /// <summary>
        /// Zero runs of 11 to 138 become symbol 18 with 7 extra bits holding run-11, runs of 3 to
        /// 10 become 17 with 3 bits holding run-3, and shorter runs go out as single zeros. A
        /// nonzero length is sent once; if it repeats three or more further times, symbol 16 with 2
        /// bits holding repeats-3 covers up to six copies. For example a length 8 seen five times
        /// in a row becomes 8, then 16 with extra bits 1.
        /// </summary>
        public void EncodeLengths()
        {
            int index = 0;
            this.EncodedCount = 0;
            this.EncodedLengths = new byte[base.CodeLengths.Length];
            this.ExtraBits = new int[base.CodeLengths.Length];
            this.ExtraBitLengths = new int[base.CodeLengths.Length];
            while (index < base.CodeLengths.Length)
            {
                if (base.CodeLengths[index] == 0)
                {
                    int num2 = 1 + this.CountRun(0, index + 1, 0x89);
                    // A zero run reaching the end is dropped, matching CountActiveCodes, which
                    // leaves trailing unused symbols out of the header count. A table of all zeros
                    // still sends one 0.
                    if ((index + num2) == base.CodeLengths.Length)
                    {
                        if (this.EncodedCount == 0)
                        {
                            byte[] lengths = this.EncodedLengths;
                            int count = this.EncodedCount;
                            this.EncodedCount = count + 1;
                            lengths[count] = 0;
                        }
                        return;
                    }
                    if (num2 >= 11)
                    {
                        this.ExtraBitLengths[this.EncodedCount] = 7;
                        this.ExtraBits[this.EncodedCount] = num2 - 11;
                        byte[] lengths = this.EncodedLengths;
                        int count = this.EncodedCount;
                        this.EncodedCount = count + 1;
                        lengths[count] = 0x12;
                        index += num2;
                    }
                    else if (num2 >= 3)
                    {
                        this.ExtraBitLengths[this.EncodedCount] = 3;
                        this.ExtraBits[this.EncodedCount] = num2 - 3;
                        byte[] lengths = this.EncodedLengths;
                        int count = this.EncodedCount;
                        this.EncodedCount = count + 1;
                        lengths[count] = 0x11;
                        index += num2;
                    }
                    else
                    {
                        byte[] lengths = this.EncodedLengths;
                        int count = this.EncodedCount;
                        this.EncodedCount = count + 1;
                        lengths[count] = 0;
                        index++;
                    }
                }
                else
                {
                    int num = 1 + this.CountRun(base.CodeLengths[index], index + 1, 6);
                    byte[] lengths = this.EncodedLengths;
                    int count = this.EncodedCount;
                    this.EncodedCount = count + 1;
                    lengths[count] = base.CodeLengths[index];
                    index++;
                    if (num >= 4)
                    {
                        this.ExtraBits[this.EncodedCount] = (byte) (num - 4);
                        this.ExtraBitLengths[this.EncodedCount] = 2;
                        byte[] repeatLengths = this.EncodedLengths;
                        int repeatCount = this.EncodedCount;
                        this.EncodedCount = repeatCount + 1;
                        repeatLengths[repeatCount] = 0x10;
                        index += num - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Sets writer on lengthTree too, then writes each encoded symbol; only 16, 17 and 18 carry
        /// extra bits.
        /// </summary>
        public void WriteTree(BitBuffer writer, HuffmanTree lengthTree)
        {
            lengthTree.SetWriter(writer);
            for (int i = 0; i < this.EncodedCount; i++)
            {
                lengthTree.WriteSymbol(this.EncodedLengths[i]);
                if (this.EncodedLengths[i] > 15)
                {
                    writer.WriteBits(this.ExtraBits[i], this.ExtraBitLengths[i]);
                }
            }
        }

        /// <summary>
        /// Adds to lengthTree's existing counts, so both trees can be counted into the same
        /// code-length tree before it is built.
        /// </summary>
        public void CountEncodedFrequencies(HuffmanTree lengthTree)
        {
            for (int i = 0; i < this.EncodedCount; i++)
            {
                lengthTree.Frequencies[this.EncodedLengths[i]]++;
            }
        }

        internal sealed class TreeCoderState
        {
            internal Adler32 Buffer;
        }

        internal sealed class BlockCoderState
        {
            internal TreeEntry[] Entries;
        }
    }
}
