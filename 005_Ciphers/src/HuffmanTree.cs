/*
 * Builds a canonical, length-limited Huffman code for a fixed alphabet from the counts in
 * Frequencies, and writes symbols with it. BuildTree merges nodes through NodeHeap, takes the leaf
 * depths as CodeLengths, pulls any length over MaxCodeLength back in, and assigns codes in symbol
 * order. Codes are stored bit-reversed, so WriteSymbol passes them straight to the BitBuffer given
 * by SetWriter, which must be set before writing. When fewer than two symbols are used, one symbol
 * gets length 1.
 */
namespace Ciphers
{
    internal class HuffmanTree
    {
        public byte MaxCodeLength;
        public short[] Frequencies;
        public short[] Codes;
        public byte[] CodeLengths;
        private static byte[] ReverseTable = null;
        private JsonResponseWriter.ScopeState writerState;
        private const int OverflowSlots = 100;

        /// <summary>
        /// Builds a 16-entry table that maps each 4-bit value to its bits in reverse order. Entries
        /// 4 to 15 are derived from the first four by adding the reversed high bits.
        /// </summary>
        static HuffmanTree()
        {
            ReverseTable = new byte[0x10];
            ReverseTable[0] = 0;
            ReverseTable[1] = 8;
            ReverseTable[2] = 4;
            ReverseTable[3] = 12;
            for (int i = 0; i < 4; i++)
            {
                ReverseTable[4 + i] = (byte) ((ReverseTable[i] + 2) & 15);
                ReverseTable[8 + i] = (byte) ((ReverseTable[i] + 1) & 15);
                ReverseTable[12 + i] = (byte) ((ReverseTable[i] + 3) & 15);
            }
        }

        public HuffmanTree(int symbolCount, int maxLength)
        {
            this.writerState = new JsonResponseWriter.ScopeState();
            this.MaxCodeLength = 15;
            this.writerState.Context = null;
            this.MaxCodeLength = (byte) maxLength;
            this.Frequencies = new short[symbolCount];
            this.Codes = new short[symbolCount];
            this.CodeLengths = new byte[symbolCount];
            for (int i = 0; i < symbolCount; i++)
            {
                this.Frequencies[i] = 0;
                this.Codes[i] = 0;
                this.CodeLengths[i] = 0;
            }
        }

        public void SetWriter(BitBuffer writer)
        {
            this.writerState.Context = writer;
        }

        /// <summary>
        /// Called when NodeHeap finds fewer than two used symbols. The first used symbol, or symbol
        /// 0 if none is used, gets length 1 so the table still holds one code.
        /// </summary>
        private void AssignSingleCode()
        {
            int length = 0;
            while ((length < this.Frequencies.Length) && (this.Frequencies[length] == 0))
            {
                length++;
            }
            if (length != this.Frequencies.Length)
            {
                this.CodeLengths[length] = 1;
            }
            else
            {
                this.CodeLengths[0] = 1;
            }
        }

        public void WriteSymbol(int symbol)
        {
            this.writerState.Context.WriteBits(this.Codes[symbol], this.CodeLengths[symbol]);
        }

        /// <summary>
        /// Returns one past the last nonzero length, or 1 if all lengths are zero; trailing unused
        /// symbols are not counted.
        /// </summary>
        public int CountActiveCodes()
        {
            int length = this.CodeLengths.Length - 1;
            while ((this.CodeLengths[length] == 0) && (length > 0))
            {
                length--;
            }
            return (length + 1);
        }

        /// <summary>
        /// Reverses the low 16 bits one nibble at a time; for example 1 becomes 0x8000. Values must
        /// be below 0x10000, or the last lookup goes past the table.
        /// </summary>
        public static short ReverseBits(int value)
        {
            return (short) (((((ReverseTable[value & 15] << 12) | (ReverseTable[(value >> 4) & 15] << 8)) | (ReverseTable[(value >> 8) & 15] << 4)) | (ReverseTable[value >> 12] & 15)));
        }

        /// <summary>
        /// Repeatedly merges the two lowest-frequency nodes until one root is left. NodeHeap throws
        /// code 0x84 when fewer than two frequencies are nonzero, and BuildTree catches it.
        /// </summary>
        private HuffmanNode BuildNodeTree(short[] frequencies)
        {
            NodeHeap heap = new NodeHeap(frequencies, frequencies.Length);
            while (heap.Count > 1)
            {
                HuffmanNode left = heap.ExtractMin();
                HuffmanNode right = heap.ExtractMin();
                heap.Insert(new HuffmanNode(left, right));
            }
            return heap.ExtractMin();
        }

        /// <summary>
        /// Moves codes from shorter lengths to longer ones in lengthCounts until the overflow
        /// measured by CountOverflow is paid off. Moving one code from length bits to bits+1
        /// removes 1 &lt;&lt; (MaxCodeLength - bits). Any excess paid is given back by moving codes
        /// from the longest length to the one below it. Symbols then get their lengths again by
        /// frequency, the least frequent first, to the longest lengths.
        /// </summary>
        private void RebalanceLengths(byte[] lengths, short[] lengthCounts, int overflow)
        {
            int bits = this.MaxCodeLength;
            while (true)
            {
                if (lengthCounts[--bits] != 0)
                {
                    do
                    {
                        lengthCounts[bits]--;
                        lengthCounts[bits + 1]++;
                        overflow -= 1 << (this.MaxCodeLength - bits);
                        bits++;
                    }
                    while ((overflow > 0) && (bits < this.MaxCodeLength));
                    if (overflow <= 0)
                    {
                        break;
                    }
                }
            }
            if (overflow < 0)
            {
                lengthCounts[this.MaxCodeLength] = (short) (lengthCounts[this.MaxCodeLength] + (overflow / 2));
                lengthCounts[this.MaxCodeLength - 1] = (short) (lengthCounts[this.MaxCodeLength - 1] - (overflow / 2));
            }
            try
            {
                NodeHeap heap = new NodeHeap(this.Frequencies, this.Frequencies.Length);
                for (int i = this.MaxCodeLength; i >= 1; i--)
                {
                    for (int j = 0; j < lengthCounts[i]; j++)
                    {
                        HuffmanNode node = heap.ExtractMin();
                        lengths[node.Symbol] = (byte) i;
                    }
                }
            }
            catch (CodecException exception)
            {
                if (exception.GetCode() == 0x84)
                {
                    throw new CodecException(0xc7, "Unexpected trivial heap.");
                }
                throw exception;
            }
        }

        /// <summary>
        /// Totals the excess from lengths above MaxCodeLength. It scans from the longest down and
        /// carries half of each level's count upward as pairs; for example two symbols one bit too
        /// long give 2. An odd carry means the depths did not come from a full binary tree, and it
        /// is thrown as an error.
        /// </summary>
        private int CountOverflow(byte[] overflowCounts)
        {
            int num = 0;
            int num2 = 0;
            for (int i = (this.MaxCodeLength + 100) - 1; i > this.MaxCodeLength; i--)
            {
                if ((num2 % 2) != 0)
                {
                    throw new CodecException(0xc7, "Uneven overflow.");
                }
                num2 /= 2;
                num += overflowCounts[i] + num2;
                num2 += overflowCounts[i];
            }
            return num;
        }

        /// <summary>
        /// Clamps each length above MaxCodeLength down to it and counts how many symbols have each
        /// length, with index 0 counting unused symbols. The counts and lengths are rebalanced only
        /// if something was clamped. Depths must stay below MaxCodeLength + 100, the size of the
        /// overflow array.
        /// </summary>
        private short[] LimitLengths(byte[] lengths)
        {
            byte[] array = new byte[this.MaxCodeLength + 100];
            for (int j = 0; j < (this.MaxCodeLength + 100); j++)
            {
                array[j] = 0;
            }
            bool flag = false;
            short[] sourceArray = new short[this.MaxCodeLength + 1];
            for (int i = 0; i <= this.MaxCodeLength; i++)
            {
                sourceArray[i] = 0;
            }
            for (int k = 0; k < lengths.Length; k++)
            {
                if (lengths[k] > this.MaxCodeLength)
                {
                    array[lengths[k]]++;
                    lengths[k] = this.MaxCodeLength;
                    flag = true;
                }
                sourceArray[lengths[k]]++;
            }
            if (flag)
            {
                this.RebalanceLengths(lengths, sourceArray, this.CountOverflow(array));
            }
            return sourceArray;
        }

        /// <summary>
        /// Assigns canonical codes. numArray[len] starts as the first code of that length,
        /// left-aligned in 16 bits, and each symbol of that length, in symbol order, takes the next
        /// code. The totals must fill the 16-bit space exactly; one length-1 code and two length-2
        /// codes sum to 0x8000 + 2 * 0x4000 = 0x10000. Storing the reversed value puts the first
        /// code bit in bit 0.
        /// </summary>
        private void AssignCodes(byte[] lengths, short[] lengthCounts)
        {
            int num = 0;
            // Unused symbols, counted at index 0, get no code.
            lengthCounts[0] = 0;
            int[] numArray = new int[this.MaxCodeLength + 1];
            for (int i = 1; i <= this.MaxCodeLength; i++)
            {
                numArray[i] = num;
                num += lengthCounts[i] << (0x10 - i);
            }
            if (num != 0x10000)
            {
                throw new CodecException(0xc7, "Codes do not add up");
            }
            for (int j = 0; j < lengths.Length; j++)
            {
                if (lengths[j] != 0)
                {
                    this.Codes[j] = ReverseBits(numArray[lengths[j]]);
                    numArray[lengths[j]] += 1 << (0x10 - lengths[j]);
                }
            }
        }

        /// <summary>
        /// Lengths are written straight into CodeLengths and then limited in place before codes are
        /// assigned.
        /// </summary>
        public void BuildTree()
        {
            try
            {
                HuffmanNode node = this.BuildNodeTree(this.Frequencies);
                node.AssignDepths(this.CodeLengths, 0);
                this.AssignCodes(this.CodeLengths, this.LimitLengths(this.CodeLengths));
            }
            catch (CodecException exception)
            {
                if (exception.GetCode() != 0x84)
                {
                    throw exception;
                }
                this.AssignSingleCode();
            }
        }
    }
}
