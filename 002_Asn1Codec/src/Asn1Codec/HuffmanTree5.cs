/*
 * Builds a length-limited canonical Huffman code for a fixed alphabet and writes symbols through
 * an attached BitWriter. BuildCodes merges heap entries into a tree and reads code lengths off it.
 * It then clamps lengths above MaxBits and rebalances the others so the code stays complete.
 * Finally it assigns canonical codes, stored bit-reversed. Callers fill Frequencies, call
 * BuildCodes, then call AttachWriter before WriteSymbol.
 */
namespace Asn1Codec
{
    internal class HuffmanTree5
    {
        /// <summary>
        /// Reverses the low 16 bits of e one nibble at a time, so e must be below 65536. Example:
        /// 0x8000 becomes 0x0001.
        /// </summary>
        public static short ReverseCode(int e)
        {
            short f = (short)((int)HuffmanTree5.ReversedNibbles[e & 15] << 12 | HuffmanTree5.ReversedNibbles[e >> 4 & 15] << 8 | HuffmanTree5.ReversedNibbles[e >> 8 & 15] << 4 | HuffmanTree5.ReversedNibbles[e >> 12] & 15);
            return f;
        }

        public void AttachWriter(BitWriter e)
        {
            this.writer = e;
        }

        public void WriteSymbol(int e)
        {
            // Writes the stored code for e, using its length as the bit count; AttachWriter must
            // have been called first.
            this.writer.WriteBits(this.Codes[e], this.CodeLengths[e]);
        }

        /// <summary>
        /// Returns one past the highest symbol with a nonzero length, and never less than 1.
        /// </summary>
        public int CountUsedSymbols()
        {
            int e = this.CodeLengths.Length - 1;
            while (this.CodeLengths[e] == 0 && e > 0)
            {
                e--;
            }
            return e + 1;
        }

        /// <summary>
        /// Repeatedly replaces the two smallest heap entries with a node joining them until a
        /// single root remains.
        /// </summary>
        private HuffmanNode2 BuildTree(short[] e)
        {
            HuffmanHeap heap = new HuffmanHeap(e, e.Length);
            while (heap.Count > 1)
            {
                HuffmanNode2 h = heap.ExtractMin();
                HuffmanNode2 k = heap.ExtractMin();
                heap.Insert(new HuffmanNode2(h, k));
            }
            return heap.ExtractMin();
        }

        /// <summary>
        /// h is the Kraft-sum excess left after clamping, in units of 2^-(MaxBits+1). Scanning down
        /// from MaxBits-1, each step moves one code from length i to i+1, which frees 2^(MaxBits-i)
        /// units. Example: MaxBits 15 and h = 2 move one length-14 code to 15 and stop. A negative
        /// remainder is given back by moving h/2 codes from MaxBits to MaxBits-1. Lengths are then
        /// reassigned from the per-length counts, and the symbols ExtractMin yields first get the
        /// longest lengths.
        /// </summary>
        private void RebalanceLengths(byte[] e, short[] f, int h)
        {
            int i = this.MaxBits;
            while (true)
            {
                if (f[--i] != 0)
                {
                    do
                    {
                        f[i]--;
                        f[i + 1]++;
                        h -= 1 << (this.MaxBits - i);
                        i++;
                    }
                    while (h > 0 && i < this.MaxBits);
                    if (h <= 0)
                    {
                        break;
                    }
                }
            }
            if (h < 0)
            {
                f[(int)this.MaxBits] += (short)(h / 2);
                f[(this.MaxBits - 1)] -= (short)(h / 2);
            }
            try
            {
                HuffmanHeap heap = new HuffmanHeap(this.Frequencies, this.Frequencies.Length);
                for (int j = (int)this.MaxBits; j >= 1; j--)
                {
                    for (int k = 0; k < (int)f[j]; k++)
                    {
                        e[heap.ExtractMin().Symbol] = (byte)j;
                    }
                }
            }
            catch (MimeCodecException ex)
            {
                // BuildCodes treats code 132 as its single-symbol case, so it is converted here to
                // keep that fallback from firing.
                if (ex.GetErrorCode() == 132)
                {
                    throw new MimeCodecException(199, "Unexpected trivial heap.");
                }
                throw ex;
            }
        }

        /// <summary>
        /// Walks the overflow counts from the deepest length up to MaxBits+1. At each level it
        /// carries half the deeper count, which must be even, and sums, giving the excess in
        /// 2^-(MaxBits+1) units. Example: two symbols at MaxBits+1 give 2; two at MaxBits+2 plus
        /// one at MaxBits+1 give 4.
        /// </summary>
        private int CountOverflow(byte[] e)
        {
            int num = 0;
            int num2 = 0;
            int num3 = (this.MaxBits + 100 - 1);
            while (num3 >= (this.MaxBits + 1))
            {
                if (num2 % 2 != 0)
                {
                    throw new MimeCodecException(199, "Uneven overflow.");
                }
                num2 /= 2;
                num += (int)e[num3] + num2;
                num2 += (int)e[num3];
                num3--;
            }
            return num;
        }

        /// <summary>
        /// Clamps every length above MaxBits to MaxBits and records the originals in f, which
        /// covers lengths up to MaxBits+99. k counts symbols per length, with k[0] counting unused
        /// symbols. Rebalancing runs only if something was clamped.
        /// </summary>
        private short[] LimitCodeLengths(byte[] e)
        {
            byte[] f = new byte[(int)this.MaxBits + 100];
            for (int h = 0; h < (int)this.MaxBits + 100; h++)
            {
                f[h] = 0;
            }
            bool flag = false;
            short[] k = new short[(int)this.MaxBits + 1];
            for (int h = 0; h <= (int)this.MaxBits; h++)
            {
                k[h] = 0;
            }
            for (int j = 0; j < e.Length; j++)
            {
                if ((int)e[j] > (int)this.MaxBits)
                {
                    f[(int)e[j]]++;
                    e[j] = this.MaxBits;
                    flag = true;
                }
                k[(int)e[j]]++;
            }
            if (flag)
            {
                this.RebalanceLengths(e, k, this.CountOverflow(f));
            }
            return k;
        }

        /// <summary>
        /// Gives each used symbol, in symbol order, the next code of its length in a 16-bit
        /// left-aligned space, so codes of equal length are consecutive. The lengths must fill the
        /// space exactly (65536) or the code is rejected. Example: lengths 1, 2, 2 start at 0x0000,
        /// 0x8000 and 0xC000 and are stored reversed as 0, 1 and 3.
        /// </summary>
        private void AssignCodes(byte[] e, short[] f)
        {
            int h = 0;
            // Index 0 counts unused symbols, which take no code space.
            f[0] = 0;
            int[] k = new int[(int)this.MaxBits + 1];
            for (int p = 1; p <= (int)this.MaxBits; p++)
            {
                k[p] = h;
                h += (int)f[p] << 16 - p;
            }
            if (h != 65536)
            {
                throw new MimeCodecException(199, "Codes do not add up");
            }
            for (int o = 0; o < e.Length; o++)
            {
                if (e[o] != 0)
                {
                    this.Codes[o] = HuffmanTree5.ReverseCode(k[(int)e[o]]);
                    k[(int)e[o]] += 1 << 16 - e[o];
                }
            }
        }

        /// <summary>
        /// Gives one symbol length 1: the first with a nonzero frequency, or symbol 0 when no
        /// symbol has one.
        /// </summary>
        private void AssignSingleCode()
        {
            int e = 0;
            while (e < this.Frequencies.Length && this.Frequencies[e] == 0)
            {
                e++;
            }
            if (e != this.Frequencies.Length)
            {
                this.CodeLengths[e] = 1;
            }
            else
            {
                this.CodeLengths[0] = 1;
            }
        }

        private const int OverflowSlots = 100;

        public HuffmanTree5(int e, int f)
        {
            this.MaxBits = (byte)f;
            this.Frequencies = new short[e];
            this.Codes = new short[e];
            this.CodeLengths = new byte[e];
            for (int h = 0; h < e; h++)
            {
                this.Frequencies[h] = 0;
                this.Codes[h] = 0;
                this.CodeLengths[h] = 0;
            }
        }

        /// <summary>
        /// Error code 132 from tree building switches to AssignSingleCode instead of failing.
        /// </summary>
        public void BuildCodes()
        {
            try
            {
                this.BuildTree(this.Frequencies).WriteCodeLengths(this.CodeLengths, 0);
                this.AssignCodes(this.CodeLengths, this.LimitCodeLengths(this.CodeLengths));
            }
            catch (MimeCodecException ex)
            {
                if (ex.GetErrorCode() == 132)
                {
                    this.AssignSingleCode();
                    return;
                }
                throw ex;
            }
        }

        /// <summary>
        /// Bit reversal of each 4-bit value, filled in by the static constructor.
        /// </summary>
        private static byte[] ReversedNibbles;

        public short[] Frequencies;

        public short[] Codes;

        public byte[] CodeLengths;

        public byte MaxBits = 15;

        private BitWriter writer = null;

        /// <summary>
        /// Seeds the reversals of 0-3. It then derives 4-7, 8-11 and 12-15 by adding the reversals
        /// of 4, 8 and 12, which are 2, 1 and 3. Example: 5 = 0101 gets 8 + 2 = 10 = 1010.
        /// </summary>
        static HuffmanTree5()
        {
            HuffmanTree5.ReversedNibbles = new byte[16];
            HuffmanTree5.ReversedNibbles[1] = 8;
            HuffmanTree5.ReversedNibbles[2] = 4;
            HuffmanTree5.ReversedNibbles[3] = 12;
            for (int e = 0; e < 4; e++)
            {
                HuffmanTree5.ReversedNibbles[4 + e] = (byte)(HuffmanTree5.ReversedNibbles[e] + 2 & 15);
                HuffmanTree5.ReversedNibbles[8 + e] = (byte)(HuffmanTree5.ReversedNibbles[e] + 1 & 15);
                HuffmanTree5.ReversedNibbles[12 + e] = (byte)(HuffmanTree5.ReversedNibbles[e] + 3 & 15);
            }
        }
    }
}
