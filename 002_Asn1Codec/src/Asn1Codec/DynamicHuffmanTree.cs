/*
 * Extends HuffmanTree5 with run-length coding of its own code lengths for a dynamic DEFLATE
 * header. BuildCodeLengthSymbols turns CodeLengths into code-length symbols with extra-bit values.
 * CountFrequencies adds those symbols to a code-length tree, and WriteTree emits them through that
 * tree once its codes are built.
 */
namespace Asn1Codec
{
    internal sealed class DynamicHuffmanTree : HuffmanTree5
    {
        public DynamicHuffmanTree(int e, int f) : base(e, f)
        {
            this.symbolCount = 0;
        }

        /// <summary>
        /// Counts up to h consecutive entries equal to e, starting at index f.
        /// </summary>
        private int CountRun(int e, int f, int h)
        {
            int num = 0;
            while (f < this.CodeLengths.Length && num < h && this.CodeLengths[f++] == e)
            {
                num++;
            }
            return num;
        }

        /// <summary>
        /// Each nonzero length is written once and followed by symbol 16 for 3-6 repeats. Zero runs
        /// become 17 (3-10 zeros) or 18 (11-138 zeros); shorter runs are sent as plain zeros. A
        /// zero run that reaches the end of the array is dropped, but an all-zero array still
        /// yields one 0 symbol. Example: lengths 8,8,8,8,8 give 8, then 16 with extra value 1.
        /// SymbolKinds holds each extra-bit width and ExtraBits the value. symbolCount continues
        /// from its current value, so this runs once per instance.
        /// </summary>
        public void BuildCodeLengthSymbols()
        {
            int e = 0;
            this.Symbols = new byte[this.CodeLengths.Length];
            this.ExtraBits = new int[this.CodeLengths.Length];
            this.SymbolKinds = new int[this.CodeLengths.Length];
            while (e < this.CodeLengths.Length)
            {
                if (this.CodeLengths[e] == 0)
                {
                    int num = 1 + this.CountRun(0, e + 1, 137);
                    if (e + num == this.CodeLengths.Length)
                    {
                        if (this.symbolCount == 0)
                        {
                            this.Symbols[this.symbolCount++] = 0;
                        }
                        break;
                    }
                    else if (num >= 11)
                    {
                        this.SymbolKinds[this.symbolCount] = 7;
                        this.ExtraBits[this.symbolCount] = num - 11;
                        this.Symbols[this.symbolCount++] = 18;
                        e += num;
                    }
                    else if (num >= 3)
                    {
                        this.SymbolKinds[this.symbolCount] = 3;
                        this.ExtraBits[this.symbolCount] = num - 3;
                        this.Symbols[this.symbolCount++] = 17;
                        e += num;
                    }
                    else
                    {
                        this.Symbols[this.symbolCount++] = 0;
                        e++;
                    }
                }
                else
                {
                    int num = 1 + this.CountRun((int)this.CodeLengths[e], e + 1, 6);
                    this.Symbols[this.symbolCount++] = this.CodeLengths[e];
                    e++;
                    if (num >= 4)
                    {
                        this.ExtraBits[this.symbolCount] = (byte)(num - 4);
                        this.SymbolKinds[this.symbolCount] = 2;
                        this.Symbols[this.symbolCount++] = 16;
                        e += num - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Writes each symbol with f's codes, followed by its extra bits for 16, 17 and 18; f must
        /// already have its codes built.
        /// </summary>
        public void WriteTree(BitWriter e, HuffmanTree5 f)
        {
            f.AttachWriter(e);
            for (int i = 0; i < this.symbolCount; i++)
            {
                f.WriteSymbol((int)this.Symbols[i]);
                if (this.Symbols[i] > 15)
                {
                    e.WriteBits(this.ExtraBits[i], this.SymbolKinds[i]);
                }
            }
        }

        public void CountFrequencies(HuffmanTree5 e)
        {
            for (int i = 0; i < this.symbolCount; i++)
            {
                e.Frequencies[(int)this.Symbols[i]] += 1;
            }
        }

        internal byte[] Symbols;

        internal int[] ExtraBits;

        internal int[] SymbolKinds;

        internal int symbolCount = 0;

        internal sealed class SymbolEntry
        {
            internal SymbolEntry()
            {
            }

            internal ChecksumStream ExtraBitsValue;

            internal CipherNoticeSource SymbolKind;
        }
    }
}
