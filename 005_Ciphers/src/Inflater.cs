/*
 * Inflates DEFLATE data as a resumable state machine. Callers put compressed bytes into bitInput
 * with SetInput or AppendInput, then call Inflate. Inflate copies decoded bytes out of
 * outputWindow and calls DecodeNext whenever the window runs dry. DecodeNext reads a 3-bit block
 * header, then handles a stored block (length, complement check, raw copy), the fixed trees, or a
 * dynamic header through DynamicTableReader. DecodeHuffman then turns literal, length and distance
 * symbols into writes to the window. Every step keeps its progress in fields and returns false on
 * short input, so the next call resumes at the same point. The length and distance tables are
 * static and shared by all instances, and subclasses overwrite them.
 */
using System;
namespace Ciphers
{
    internal class Inflater
    {
        protected internal const int ModeHeader = 0;
        protected internal const int ModeStoredLength = 1;
        protected internal const int ModeStoredData = 2;
        protected internal const int ModeBlockType = 3;
        private const int ModeDynamicHeader = 6;
        protected internal const int ModeDone = 7;

        private const int ModeHuffman = 8;
        private const int StepLiteral = 10;
        private const int StepLengthExtra = 11;
        private const int StepDistance = 12;
        private const int StepDistanceExtra = 13;
        /// <summary>
        /// Holds one of the Mode constants. DecodeNext switches on it, and subclasses both read and
        /// set it.
        /// </summary>
        protected internal int state = 0;
        /// <summary>
        /// Indexed by length symbol minus 257. LengthBases gives the smallest match length and
        /// LengthExtraBits gives how many bits to add. Because these tables are static, whichever
        /// InitTables ran last decides them for every instance.
        /// </summary>
        protected internal static int[] LengthBases = new int[29];
        protected internal static int[] LengthExtraBits = new int[29];
        protected internal static int[] DistanceBases = new int[32];
        protected internal static int[] DistanceExtraBits = new int[32];

        /// <summary>
        /// Holds one of the Step constants, so DecodeHuffman can stop and resume in the middle of a
        /// length/distance pair.
        /// </summary>
        internal int decodeStep;
        /// <summary>
        /// copyLength holds the pending extra-bit count, first for the length and then for the
        /// distance. matchLength and copyDistance collect each base plus its extra bits.
        /// </summary>
        internal int copyLength = 0;
        internal int matchLength = 0;
        internal int copyDistance = 0;
        /// <summary>
        /// Bytes of the current stored block that are still to be copied.
        /// </summary>
        internal int storedLength = 0;
        protected internal ByteReader bitInput = null;
        protected internal CharLookup outputWindow = null;
        protected internal int totalInputBytes = 0;
        protected internal int totalOutputBytes = 0;
        private DynamicTableReader dynamicHeader;
        private HuffmanTree2 distanceTree;
        /// <summary>
        /// context.IsConnected keeps the final-block bit of the current block, and context.Handler
        /// keeps the literal/length tree.
        /// </summary>
        private NativeHelpers.ConnectionContext context;
        internal long inputCount = 0;
        internal PpmdModel checksum;

        /// <summary>
        /// Fills all 29 length entries and 30 of the 32 distance entries. For example, length
        /// symbol 266 is index 9: base 13 with 1 extra bit, which covers lengths 13 and 14.
        /// </summary>
        protected internal virtual void InitTables()
        {
            int i = 0;
            LengthBases[i++] = 3;
            LengthBases[i++] = 4;
            LengthBases[i++] = 5;
            LengthBases[i++] = 6;
            LengthBases[i++] = 7;
            LengthBases[i++] = 8;
            LengthBases[i++] = 9;
            LengthBases[i++] = 10;
            LengthBases[i++] = 11;
            LengthBases[i++] = 13;
            LengthBases[i++] = 15;
            LengthBases[i++] = 17;
            LengthBases[i++] = 19;
            LengthBases[i++] = 23;
            LengthBases[i++] = 27;
            LengthBases[i++] = 31;
            LengthBases[i++] = 35;
            LengthBases[i++] = 43;
            LengthBases[i++] = 51;
            LengthBases[i++] = 59;
            LengthBases[i++] = 67;
            LengthBases[i++] = 83;
            LengthBases[i++] = 99;
            LengthBases[i++] = 115;
            LengthBases[i++] = 131;
            LengthBases[i++] = 163;
            LengthBases[i++] = 195;
            LengthBases[i++] = 227;
            // Index 28, symbol 285, always means length 258, because its extra-bit count is 0.
            LengthBases[i++] = 258;
            i = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 0;
            LengthExtraBits[i++] = 1;
            LengthExtraBits[i++] = 1;
            LengthExtraBits[i++] = 1;
            LengthExtraBits[i++] = 1;
            LengthExtraBits[i++] = 2;
            LengthExtraBits[i++] = 2;
            LengthExtraBits[i++] = 2;
            LengthExtraBits[i++] = 2;
            LengthExtraBits[i++] = 3;
            LengthExtraBits[i++] = 3;
            LengthExtraBits[i++] = 3;
            LengthExtraBits[i++] = 3;
            LengthExtraBits[i++] = 4;
            LengthExtraBits[i++] = 4;
            LengthExtraBits[i++] = 4;
            LengthExtraBits[i++] = 4;
            LengthExtraBits[i++] = 5;
            LengthExtraBits[i++] = 5;
            LengthExtraBits[i++] = 5;
            LengthExtraBits[i++] = 5;
            LengthExtraBits[i++] = 0;
            i = 0;
            DistanceBases[i++] = 1;
            DistanceBases[i++] = 2;
            DistanceBases[i++] = 3;
            DistanceBases[i++] = 4;
            DistanceBases[i++] = 5;
            DistanceBases[i++] = 7;
            DistanceBases[i++] = 9;
            DistanceBases[i++] = 13;
            DistanceBases[i++] = 17;
            DistanceBases[i++] = 25;
            DistanceBases[i++] = 33;
            DistanceBases[i++] = 49;
            DistanceBases[i++] = 65;
            DistanceBases[i++] = 97;
            DistanceBases[i++] = 129;
            DistanceBases[i++] = 193;
            DistanceBases[i++] = 257;
            DistanceBases[i++] = 385;
            DistanceBases[i++] = 513;
            DistanceBases[i++] = 769;
            DistanceBases[i++] = 1025;
            DistanceBases[i++] = 1537;
            DistanceBases[i++] = 2049;
            DistanceBases[i++] = 3073;
            DistanceBases[i++] = 4097;
            DistanceBases[i++] = 6145;
            DistanceBases[i++] = 8193;
            DistanceBases[i++] = 12289;
            DistanceBases[i++] = 16385;
            DistanceBases[i++] = 24577;
            i = 0;
            DistanceExtraBits[i++] = 0;
            DistanceExtraBits[i++] = 0;
            DistanceExtraBits[i++] = 0;
            DistanceExtraBits[i++] = 0;
            DistanceExtraBits[i++] = 1;
            DistanceExtraBits[i++] = 1;
            DistanceExtraBits[i++] = 2;
            DistanceExtraBits[i++] = 2;
            DistanceExtraBits[i++] = 3;
            DistanceExtraBits[i++] = 3;
            DistanceExtraBits[i++] = 4;
            DistanceExtraBits[i++] = 4;
            DistanceExtraBits[i++] = 5;
            DistanceExtraBits[i++] = 5;
            DistanceExtraBits[i++] = 6;
            DistanceExtraBits[i++] = 6;
            DistanceExtraBits[i++] = 7;
            DistanceExtraBits[i++] = 7;
            DistanceExtraBits[i++] = 8;
            DistanceExtraBits[i++] = 8;
            DistanceExtraBits[i++] = 9;
            DistanceExtraBits[i++] = 9;
            DistanceExtraBits[i++] = 10;
            DistanceExtraBits[i++] = 10;
            DistanceExtraBits[i++] = 11;
            DistanceExtraBits[i++] = 11;
            DistanceExtraBits[i++] = 12;
            DistanceExtraBits[i++] = 12;
            DistanceExtraBits[i++] = 13;
            DistanceExtraBits[i++] = 13;
        }

        public Inflater()
        {
            context = new NativeHelpers.ConnectionContext();
            copyLength = 0;
            matchLength = 0;
            copyDistance = 0;
            storedLength = 0;
            context.IsConnected = false;
            InitTables();
            totalInputBytes = 0;
            totalOutputBytes = 0;
            bitInput = new ByteReader();
            // The 32768-byte window covers the largest distance in these tables: 24577 + 8191 (13
            // extra bits) = 32768.
            outputWindow = new CharLookup(32768);
            state = 0;
        }

        /// <summary>
        /// Returns true once the final block is decoded and no output is left to take.
        /// </summary>
        public bool IsFinished()
        {
            // 7 is ModeDone, so the inflater counts as finished only when no decoded bytes are
            // left waiting.
            bool result = state == 7 && outputWindow.Y() == 0;
            return result;
        }

        public int GetAvailableOutput()
        {
            int result = outputWindow.Y();
            return result;
        }

        public bool NeedsInput()
        {
            bool result = bitInput.p();
            return result;
        }

        /// <summary>
        /// Decodes while at least 258 bytes are free, which is the largest base length, so a match
        /// in these tables fits in the free space. Symbols 0 to 255 are literals and go straight
        /// into the window. Symbol 256 ends the block and returns to ModeHeader. Symbols from 257
        /// up start a match that is built step by step. The method returns false when bitInput runs
        /// short, and decodeStep keeps the place for the next call.
        /// </summary>
        private bool DecodeHuffman()
        {
            int symbol;
            int free = outputWindow.t();
            while (free >= 258)
            {
                if (decodeStep == StepLiteral)
                {
                    // The mask -256 leaves zero only for 0 to 255, so -1 and every symbol from 256
                    // up leave the loop.
                    while (((symbol = context.Handler.DecodeSymbol(bitInput)) & -256) == 0)
                    {
                        outputWindow.n(symbol);
                        // Returns true once fewer than 258 bytes are free, so Inflate drains the
                        // window before decoding continues.
                        if ((free = free - 1) < 258)
                        {
                            return true;
                        }
                    }
                    if (symbol == -1)
                    {
                        return false;
                    }
                    if (symbol == 256)
                    {
                        state = 0;
                        return true;
                    }
                    // Example: symbol 270 is index 13, base 23 plus 2 extra bits, which gives
                    // lengths 23 to 26.
                    matchLength = LengthBases[symbol - 257];
                    copyLength = LengthExtraBits[symbol - 257];
                    decodeStep = StepLengthExtra;
                }
                if (decodeStep == StepLengthExtra)
                {
                    if (copyLength > 0)
                    {
                        int bits = bitInput.U(copyLength);
                        // On short input, matchLength and decodeStep stay unchanged, so the next
                        // call runs this step again.
                        if (bits < 0)
                        {
                            return false;
                        }
                        matchLength += bits;
                        bitInput.M(copyLength);
                    }
                    decodeStep = StepDistance;
                }
                if (decodeStep == StepDistance)
                {
                    symbol = distanceTree.DecodeSymbol(bitInput);
                    if (symbol == -1)
                    {
                        return false;
                    }
                    copyDistance = DistanceBases[symbol];
                    copyLength = DistanceExtraBits[symbol];
                    decodeStep = StepDistanceExtra;
                }
                if (decodeStep == StepDistanceExtra)
                {
                    // If the match does not fit, this returns true with decodeStep still
                    // StepDistanceExtra, so the copy waits until output has been taken.
                    if (matchLength > free)
                    {
                        return true;
                    }
                    if (copyLength > 0)
                    {
                        int bits = bitInput.U(copyLength);
                        if (bits < 0)
                        {
                            return false;
                        }
                        copyDistance += bits;
                        bitInput.M(copyLength);
                    }
                    // Copies matchLength bytes starting copyDistance back in the window. Example:
                    // distance symbol 4 is base 5 plus 1 bit, which gives distance 5 or 6.
                    outputWindow.D(matchLength, copyDistance);
                    free -= matchLength;
                    decodeStep = StepLiteral;
                }
            }
            return true;
        }

        protected internal virtual bool DecodeNext()
        {
            try
            {
                switch (state)
                {
                    case ModeDone:
                        return false;
                    case ModeHeader:
                        // IsConnected is still true here when the block just finished had the
                        // final bit set, so no further header is read.
                        if (context.IsConnected)
                        {
                            state = ModeDone;
                            return false;
                        }
                        int num = bitInput.O(3);
                        if (num == -1)
                        {
                            return false;
                        }
                        // Bit 0 is the final-block flag and bits 1 and 2 give the block type: 0
                        // stored, 1 fixed, 2 dynamic, and 3 is rejected. Example: the value 3
                        // means a final block with fixed trees.
                        context.IsConnected = ((num & 1) == 1);
                        int num2 = num >> 1;
                        switch (num2)
                        {
                            case 0:
                                bitInput.a();
                                state = ModeStoredLength;
                                break;
                            case 1:
                                context.Handler = HuffmanTree2.FixedLiteralTree();
                                distanceTree = HuffmanTree2.FixedDistanceTree();
                                decodeStep = StepLiteral;
                                state = ModeHuffman;
                                break;
                            case 2:
                                state = ModeDynamicHeader;
                                dynamicHeader = new DynamicTableReader();
                                break;
                            default:
                                throw new CodecException(101, "Unknown block type.");
                        }
                        return true;
                    case ModeStoredLength:
                    case ModeStoredData:
                    case ModeBlockType:
                    case ModeDynamicHeader:
                    case ModeHuffman:
                        break;
                    default:
                        {
                            throw new CodecException(199, "End of case statement!");
                        }
                }
                if (state == ModeStoredLength)
                {
                    storedLength = bitInput.O(16);
                    if (storedLength == -1)
                    {
                        return false;
                    }
                    state = ModeStoredData;
                }
                if (state == ModeStoredData)
                {
                    int num3 = bitInput.O(16);
                    if (num3 == -1)
                    {
                        return false;
                    }
                    // The second 16-bit field must be the ones' complement of the length; a length
                    // of 5 expects 65530.
                    if (num3 != (storedLength ^ 65535))
                    {
                        throw new CodecException(101, "Bad length.");
                    }
                    state = ModeBlockType;
                }
                if (state == ModeBlockType)
                {
                    // R copies up to storedLength raw bytes from the input into the window and
                    // returns the count. The block stays in ModeBlockType until the whole length
                    // has been copied.
                    int num4 = outputWindow.R(bitInput, storedLength);
                    storedLength -= num4;
                    if (storedLength == 0)
                    {
                        state = ModeHeader;
                        return true;
                    }
                    else
                    {
                        return !bitInput.p();
                    }
                }
                if (state == ModeDynamicHeader)
                {
                    // ReadHeader keeps its own progress between calls, so repeated false results
                    // resume inside the dynamic header.
                    if (!dynamicHeader.ReadHeader(bitInput))
                    {
                        return false;
                    }
                    context.Handler = (dynamicHeader.GetLiteralTree() as HuffmanTree2);
                    distanceTree = dynamicHeader.GetDistanceTree();
                    state = ModeHuffman;
                    decodeStep = StepLiteral;
                }
                return DecodeHuffman();
            }
            catch (Exception)
            {
                // Every exception from the try block is reported as code 101, including a
                // CodecException thrown above such as the one for "Bad length."
                throw new CodecException(101, "Error decoding compressed data.");
            }
        }

        public void SetInput(byte[] buffer)
        {
            AppendInput(buffer, 0, buffer.Length);
        }

        public void AppendInput(byte[] buffer, int offset, int count)
        {
            bitInput.K(buffer, offset, count);
            totalInputBytes += count;
        }

        /// <summary>
        /// Fills buffer from outputWindow, calling DecodeNext between copies. It stops when count
        /// bytes are copied, or when DecodeNext returns false and the window is empty. It returns
        /// the number of bytes copied, which can be 0. When the request is met and the window is
        /// empty, one more DecodeNext runs before returning.
        /// </summary>
        public int Inflate(byte[] buffer, int offset, int count)
        {
            if (count <= 0)
            {
                throw new CodecException(199, "Can't inflate <= 0 bytes of input!");
            }
            int num = 0;
            while (true)
            {
                int num2 = outputWindow.F(buffer, offset, count);
                offset += num2;
                num += num2;
                totalOutputBytes += num2;
                count -= num2;
                if (count == 0)
                {
                    if (outputWindow.Y() <= 0)
                    {
                        DecodeNext();
                    }
                    return num;
                }
                if (!DecodeNext() && outputWindow.Y() <= 0)
                {
                    return num;
                }
            }
        }

        public int GetAvailableInput()
        {
            int result = bitInput.j();
            return result;
        }

        /// <summary>
        /// Returns every byte still held in bitInput as a new array, after calling a().
        /// GzipInputStream.TakeRemainingInput pushes these bytes back to its source.
        /// </summary>
        public byte[] TakeRemainingBytes()
        {
            System.Object result = new byte[bitInput.j()];
            bitInput.a();
            bitInput.D(result as byte[], 0, ((result as byte[]).Length));
            object a = result as byte[];
            return a as byte[];
        }

        /// <summary>
        /// Works like TakeRemainingBytes, but takes at most count input bytes.
        /// </summary>
        public byte[] TakeOutput(int count)
        {
            if (count > GetAvailableInput())
            {
                count = GetAvailableInput();
            }

            System.Object result = new byte[count];

            bitInput.a();
            
            bitInput.D(result as byte[], 0, ((result as byte[]).Length));

            object a = result as byte[];
            return a as byte[];
        }

        /// <summary>
        /// The base class reports end of input as an error with code 150; FeedInflater overrides
        /// this to finish normally.
        /// </summary>
        public virtual void OnEndOfStream()
        {
            throw new CodecException(150, "Deflated stream ends early.");
        }
    }
}
