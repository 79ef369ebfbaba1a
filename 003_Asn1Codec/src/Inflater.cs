/*
 * Decodes a DEFLATE bit stream as a resumable state machine. Callers queue compressed bytes with
 * SetInput or AppendInput, then pull decompressed bytes with Inflate, which alternates between
 * copying from OutputWindow and calling DecodeStep. DecodeStep dispatches on State to read a block
 * header, a stored block, a dynamic table header or Huffman-coded symbols. DecodeHuffman keeps its
 * own sub-state in DecodeState, so a symbol cut short by missing input resumes where it stopped.
 * After the data ends, TakeAllOutput and TakeOutputUpTo return bytes still held in BitInput, which
 * GzipInputStream's PushBackRemaining and ReadFooter use.
 */
using System;

namespace Asn1Codec {
    /// <summary>Decompresses DEFLATE data into a sliding output window.</summary>
    internal class Inflater {
        /// <summary>
        /// States 0-3 and 7 are visible to subclasses while 6 and 8 stay private. The values 10-13
        /// below belong to DecodeState, not State.
        /// </summary>
        protected internal const int StateReadBlockHeader = 0;
        protected internal const int StateAligned = 1;
        protected internal const int StateStoredLength = 2;
        protected internal const int StateStoredCopy = 3;
        private const int StateDynamicHeader = 6;
        protected internal const int StateFinished = 7;
        private const int StateHuffman = 8;
        private const int DecodeLiteral = 10;
        private const int DecodeLengthBits = 11;
        private const int DecodeDistance = 12;
        private const int DecodeDistanceBits = 13;
        protected internal int State;
        internal int DecodeState;
        /// <summary>
        /// ExtraBits, MatchLength and MatchDistance persist between calls, so a length/distance
        /// pair interrupted by missing bits can be finished on a later DecodeHuffman call.
        /// </summary>
        internal int ExtraBits;
        internal int MatchLength;
        internal int MatchDistance;
        /// <summary>
        /// Bytes still to copy from the current stored block. It is set from the 16-bit LEN field
        /// and counted down as bytes are copied.
        /// </summary>
        internal int StoredRemaining;
        protected internal BitInputBuffer BitInput;
        protected internal SlidingWindow OutputWindow;
        protected internal int TotalInput;
        protected internal int TotalOutput;
        private DynamicTableReader dynamicTableReader;
        private DataDescriptor literalTree;
        internal PendingBuffer Pending;
        /// <summary>
        /// Loaded records the final-block bit of the last header read. Descriptor holds the
        /// distance decoder for the current Huffman block.
        /// </summary>
        private ZipEntry.EntryCache blockInfo;

        protected internal virtual void InitCodeTables() {
            // Length bases for symbols 257-285, indexed by symbol minus 257. For example, symbol
            // 265 gives base 11 with 1 extra bit, so lengths 11-12. The largest reachable length
            // is 258 (227 plus 31, and the last entry).
            int[] lengthBase = {
                3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
                35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 258
            };
            int[] lengthExtraBits = {
                0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
                3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 0
            };
            // Distance bases by distance symbol. For example, symbol 4 has base 5 and 1 extra bit,
            // covering 5-6. Code 29 covers 24577-32768, which matches the window size.
            int[] distanceBase = {
                1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
                257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577
            };
            int[] distanceExtraBits = {
                0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6,
                7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13
            };
            // Copied into the shared static arrays on every construction. The 30 distance entries
            // fill indexes 0-29 of the 32-slot arrays.
            lengthBase.CopyTo(LengthBase, 0);
            lengthExtraBits.CopyTo(LengthExtraBits, 0);
            distanceBase.CopyTo(DistanceBase, 0);
            distanceExtraBits.CopyTo(DistanceExtraBits, 0);
        }

        public Inflater() {
            ExtraBits = 0;
            MatchLength = 0;
            MatchDistance = 0;
            StoredRemaining = 0;
            blockInfo.Loaded = false;
            InitCodeTables();
            TotalInput = 0;
            TotalOutput = 0;
            BitInput = new BitInputBuffer();
            // 32768 equals the largest distance the distance tables can produce.
            OutputWindow = new SlidingWindow(32768);
            State = StateReadBlockHeader;
        }

        public bool IsFinished() {
            return State == StateFinished && OutputWindow.t() == 0;
        }

        /// <summary>
        /// Determine the number of decompressed bytes that can be read out.
        /// </summary>
        public int GetAvailableOutput() {
            return OutputWindow.t();
        }

        /// <summary>
        /// Determine if the decompressor requires more byte input.
        /// </summary>
        public bool NeedsInput() {
            return BitInput.H();
        }

        /// <summary>
        /// Decode the Huffman coded input into literal and match output.
        /// </summary>
        private bool DecodeHuffman() {
            // free is decremented per literal and by each match length. The loop runs only while
            // at least 258 remain, the longest match the length table yields, so any decoded match
            // fits.
            int free = OutputWindow.d();
            while (free >= 258) {
                int symbol;
                int bits;
                if (DecodeState == DecodeLiteral) {
                    // Values 0-255 have no bits under the -256 mask and are emitted as literals.
                    // The value -1, the end marker 256 and length symbols all leave this loop.
                    while (((symbol = literalTree.N(BitInput)) & -256) == 0) {
                        OutputWindow.P(symbol);
                        // Returning true below 258 lets Inflate drain output before decoding
                        // continues.
                        if (--free < 258) {
                            return true;
                        }
                    }
                    // -1 means the code could not be completed from the bits available.
                    // DecodeState stays DecodeLiteral, so the next call retries the same symbol.
                    if (symbol == -1) {
                        return false;
                    }
                    // End of block: header parsing resumes, and it moves to StateFinished if the
                    // final bit was set.
                    if (symbol == 256) {
                        State = StateReadBlockHeader;
                        return true;
                    }
                    MatchLength = LengthBase[symbol - 257];
                    ExtraBits = LengthExtraBits[symbol - 257];
                    DecodeState = DecodeLengthBits;
                }
                if (DecodeState == DecodeLengthBits) {
                    if (ExtraBits > 0) {
                        // A negative result means too few bits. ExtraBits and DecodeState are kept
                        // so this step repeats after more input, and bits are consumed with j only
                        // after success.
                        bits = BitInput.Q(ExtraBits);
                        if (bits < 0) {
                            return false;
                        }
                        MatchLength += bits;
                        BitInput.j(ExtraBits);
                    }
                    DecodeState = DecodeDistance;
                }
                if (DecodeState == DecodeDistance) {
                    symbol = blockInfo.Descriptor.N(BitInput);
                    if (symbol == -1) {
                        return false;
                    }
                    MatchDistance = DistanceBase[symbol];
                    ExtraBits = DistanceExtraBits[symbol];
                    DecodeState = DecodeDistanceBits;
                }
                if (DecodeState == DecodeDistanceBits) {
                    // If the match exceeds the remaining free count, the method returns true
                    // before consuming the distance extra bits. The match then resumes from this
                    // state on the next call.
                    if (MatchLength > free) {
                        return true;
                    }
                    if (ExtraBits > 0) {
                        bits = BitInput.Q(ExtraBits);
                        if (bits < 0) {
                            return false;
                        }
                        MatchDistance += bits;
                        BitInput.j(ExtraBits);
                    }
                    OutputWindow.r(MatchLength, MatchDistance);
                    free -= MatchLength;
                    DecodeState = DecodeLiteral;
                }
            }
            return true;
        }

        /// <summary>
        /// Decode compressed bytes into uncompressed bytes.
        /// </summary>
        protected internal virtual bool DecodeStep() {
            // Any exception raised here, including the PgpExceptions thrown below, surfaces as
            // code 101 with the message "Error decoding compressed data."
            try {
                switch (State) {
                    case StateFinished:
                        return false;
                    case StateReadBlockHeader:
                        // The previous header carried the final-block bit, so no further block is
                        // read.
                        if (blockInfo.Loaded) {
                            State = StateFinished;
                            return false;
                        }
                        // Three header bits: bit 0 is the final flag and bits 1-2 the block type.
                        // For example, 5 (binary 101) is a final fixed-Huffman block.
                        int blockHeader = BitInput.K(3);
                        if (blockHeader == -1) {
                            return false;
                        }
                        blockInfo.Loaded = (blockHeader & 1) == 1;
                        // Type 0 is stored, 1 is fixed Huffman and 2 is dynamic Huffman. Type 3 is
                        // rejected.
                        switch (blockHeader >> 1) {
                            case 0:
                                BitInput.i();
                                State = StateAligned;
                                break;
                            case 1:
                                literalTree = DataDescriptor.P();
                                blockInfo.Descriptor = DataDescriptor.Q() as DataDescriptor;
                                DecodeState = DecodeLiteral;
                                State = StateHuffman;
                                break;
                            case 2:
                                State = StateDynamicHeader;
                                dynamicTableReader = new DynamicTableReader();
                                break;
                            default:
                                throw new PgpException(101, "Unknown block type.");
                        }
                        return true;
                    case StateAligned:
                    case StateStoredLength:
                    case StateStoredCopy:
                        if (State == StateAligned) {
                            StoredRemaining = BitInput.K(16);
                            if (StoredRemaining == -1) {
                                return false;
                            }
                            State = StateStoredLength;
                        }
                        if (State == StateStoredLength) {
                            int complement = BitInput.K(16);
                            if (complement == -1) {
                                return false;
                            }
                            // LEN must be followed by its one's complement. For example, LEN 5
                            // requires 65530.
                            if (complement != (StoredRemaining ^ 65535)) {
                                throw new PgpException(101, "Bad length.");
                            }
                            State = StateStoredCopy;
                        }
                        // StoredRemaining drops by the count O reports. If the block is
                        // unfinished, the step returns false when BitInput.H() is true, so the
                        // caller supplies more input.
                        int copied = OutputWindow.O(BitInput, StoredRemaining);
                        StoredRemaining -= copied;
                        if (StoredRemaining == 0) {
                            State = StateReadBlockHeader;
                            return true;
                        }
                        return !BitInput.H();
                    case StateDynamicHeader:
                    case StateHuffman:
                        if (State == StateDynamicHeader) {
                            // false means the table header is still incomplete. dynamicTableReader
                            // keeps its progress and is called again on the next step.
                            if (!dynamicTableReader.Y(BitInput)) {
                                return false;
                            }
                            literalTree = dynamicTableReader.Q();
                            blockInfo.Descriptor = dynamicTableReader.u() as DataDescriptor;
                            State = StateHuffman;
                            DecodeState = DecodeLiteral;
                        }
                        return DecodeHuffman();
                    default:
                        throw new PgpException(199, "End of case statement!");
                }
            }
            catch (Exception) {
                throw new PgpException(101, "Error decoding compressed data.");
            }
        }

        /// <summary>
        /// Queue up some bytes we need to decompress.
        /// </summary>
        public void SetInput(byte[] input) {
            AppendInput(input, 0, input.Length);
        }

        /// <summary>
        /// Queue up some bytes we need to decompress.
        /// </summary>
        public void AppendInput(byte[] input, int offset, int count) {
            BitInput.W(input, offset, count);
            TotalInput += count;
        }

        /// <summary>
        /// Decompress the input bytes we've read into the given array.
        /// </summary>
        public int Inflate(byte[] buffer, int offset, int count) {
            // A zero or negative count throws instead of returning 0.
            if (count <= 0) {
                throw new PgpException(199, "Can't inflate <= 0 bytes of input!");
            }
            int total = 0;
            do {
                // Each pass copies what OutputWindow gives, then DecodeStep produces more. The
                // loop ends when a step makes no progress and OutputWindow.t() reports nothing
                // left.
                int copied = OutputWindow.P(buffer, offset, count);
                offset += copied;
                total += copied;
                TotalOutput += copied;
                count -= copied;
                if (count == 0) {
                    // One extra step when the request is met and nothing is pending can advance to
                    // StateFinished, so IsFinished can turn true without another Inflate call.
                    if (OutputWindow.t() <= 0) {
                        DecodeStep();
                    }
                    return total;
                }
            }
            while (DecodeStep() || OutputWindow.t() > 0);
            return total;
        }

        /// <summary>
        /// Returns the number of input bytes not yet used.
        /// </summary>
        public int GetRemainingBytes() {
            return BitInput.K();
        }

        /// <summary>
        /// Returns all input bytes not yet used.
        /// </summary>
        public byte[] TakeAllOutput() {
            byte[] remaining = new byte[BitInput.K()];
            BitInput.i();
            BitInput.a(remaining, 0, remaining.Length);
            return remaining;
        }

        /// <summary>
        /// Returns up to the given number of input bytes not yet used.
        /// </summary>
        public byte[] TakeOutputUpTo(int count) {
            // Clamped, so a request larger than what is left yields a shorter array. ReadFooter
            // then reads the rest of the footer from the underlying stream.
            if (count > GetRemainingBytes()) {
                count = GetRemainingBytes();
            }
            byte[] remaining = new byte[count];
            BitInput.i();
            BitInput.a(remaining, 0, remaining.Length);
            return remaining;
        }

        /// <summary>Called when the compressed input ends before the data is complete.</summary>
        public virtual void OnStreamEndedEarly() {
            // InflaterStream.FillBuffer calls this when the underlying read returns a negative
            // count. Subclasses may override it.
            throw new PgpException(150, "Deflated stream ends early.");
        }

        /// <summary>
        /// Shared by all instances and refilled by InitCodeTables in each constructor.
        /// </summary>
        protected internal static int[] LengthBase = new int[29];
        protected internal static int[] LengthExtraBits = new int[29];
        protected internal static int[] DistanceBase = new int[32];
        protected internal static int[] DistanceExtraBits = new int[32];
    }
}
