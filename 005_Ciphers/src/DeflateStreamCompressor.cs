/*
 * Runs LZ77 matching over a sliding window held in Spare and hands the result to a
 * DeflateBlockWriter, which writes DEFLATE blocks into the base class's BitBuffer. Transform first
 * drains any pending output; then FillWindow copies input into the window, and CompressWindow or
 * FlushRemaining moves Ready forward toward Phase. Matches are found through hash chains over
 * three-byte prefixes: HashHead maps each 14-bit hash to the latest position with that hash, and
 * HashPrev links each position to the one before it. Both hold shorts, with -1 meaning none. When
 * the block writer fills, a block is written and the writer is reset for the next one.
 */
namespace Ciphers
{
    internal sealed class DeflateStreamCompressor : CodecBase
    {
        public DeflateStreamCompressor()
        {
            // Chain-walk budgets for levels 1 to 6. SetLevel picks one of them; ChainLimit starts
            // at 80, the level 4 value.
            this.LevelChainLimits[0] = 6;
            this.LevelChainLimits[1] = 20;
            this.LevelChainLimits[2] = 0x2d;
            this.LevelChainLimits[3] = 80;
            this.LevelChainLimits[4] = 200;
            this.LevelChainLimits[5] = DefaultBufferSize;
            this.BlockEncoder = new DeflateBlockWriter();
            base.coder = new BitBuffer();
            base.Status = 0;
            base.TotalBytes = 0L;
            base.Spare = new byte[MaxValue];
            base.Ready = 0;
            this.Phase = 0;
            this.HashHead = new short[HashSize];
            for (int i = 0; i < HashSize; i++)
            {
                this.HashHead[i] = -1;
            }
            this.HashPrev = new short[MaxValue];
            for (int j = 0; j < MaxValue; j++)
            {
                this.HashPrev[j] = -1;
            }
            this.Reset();
        }

        /// <summary>
        /// Mixes three bytes into 14 bits by shifting and xor, then masks with 0x3fff to fit
        /// HashHead. For example bytes 1, 2, 3 give 64 ^ 16 ^ 3 = 83.
        /// </summary>
        private int Hash(int first, int second, int third)
        {
            return ((((first << 6) ^ (second << 3)) ^ third) & 0x3fff);
        }

        /// <summary>
        /// Pushes position onto the front of its hash chain. The old head moves into
        /// HashPrev[position], so a later walk meets newer positions first.
        /// </summary>
        private void InsertHash(int first, int second, int third, int position)
        {
            int index = (((first << 6) ^ (second << 3)) ^ third) & 0x3fff;
            short num2 = this.HashHead[index];
            this.HashHead[index] = (short) position;
            this.HashPrev[position] = num2;
        }

        /// <summary>
        /// Rebases both tables after the window drops its first offset bytes. Any stored position
        /// below offset has left the window and becomes -1, and the rest are lowered by offset.
        /// HashPrev entries from offset up to Ready move down to index 0, so the links stay matched
        /// to the shifted data.
        /// </summary>
        private void SlideHashTables(int offset)
        {
            int num = 0;
            while (num < HashSize)
            {
                // -1 masked with MaxValue always equals MaxValue, which is how empty slots are
                // recognized here and in FindLongestMatch.
                int num2 = this.HashHead[num] & MaxValue;
                if (num2 != MaxValue)
                {
                    if (num2 < offset)
                    {
                        this.HashHead[num] = -1;
                    }
                    else
                    {
                        this.HashHead[num] -= (short) offset;
                    }
                }
                num++;
            }
            for (num = offset; num < base.Ready; num++)
            {
                int num3 = this.HashPrev[num] & MaxValue;
                if ((num3 == MaxValue) || (num3 < offset))
                {
                    this.HashPrev[num - offset] = -1;
                }
                else
                {
                    this.HashPrev[num - offset] = (short) (num3 - offset);
                }
            }
        }

        /// <summary>
        /// Clamps the level to 1 through 6, so 0 acts as 1 and 9 acts as 6, then uses it as a
        /// one-based index.
        /// </summary>
        public void SetLevel(int level)
        {
            if (level < 1)
            {
                level = 1;
            }
            if (level > 6)
            {
                level = 6;
            }
            this.ChainLimit = this.LevelChainLimits[level - 1];
        }

        /// <summary>
        /// Walks the chain for hashIndex looking for the longest match against the data at Ready +
        /// lookahead. BestLength and BestPosition change only when a candidate beats the current
        /// BestLength. Callers set BestLength first: 0 for a fresh search, or the earlier length
        /// when checking whether the next position gives a longer match.
        /// </summary>
        private void FindLongestMatch(int hashIndex, int lookahead)
        {
            int num = this.ChainLimit;
            int num2 = this.HashHead[hashIndex] & MaxValue;
            int num3 = base.Ready + lookahead;
            // Stops at an empty link, at a candidate more than 32768 bytes back, or when the chain
            // budget runs out.
            while ((num2 != MaxValue) && (num2 >= (num3 - 0x8000)) && (num-- > 0))
            {
                int num4;
                // Checks the byte just past the current best first; a candidate that differs there
                // cannot beat it, so the full compare is skipped.
                if (this.Spare[num2 + this.BestLength] == this.Spare[num3 + this.BestLength])
                {
                    num4 = 0;
                    while ((num4 < this.MatchLimit) && (this.Spare[num2 + num4] == this.Spare[num3 + num4]))
                    {
                        num4++;
                    }
                    if (num4 > this.BestLength)
                    {
                        this.BestLength = num4;
                        this.BestPosition = num2;
                        // MatchLimit is the longest allowed match, so no later candidate can do
                        // better.
                        if (num4 == this.MatchLimit)
                        {
                            break;
                        }
                    }
                }
                // The budget is also reduced here, so each candidate costs two. When it reaches
                // zero, the chain is cut at this candidate by clearing its link, which also
                // shortens later walks through it.
                if (--num == 0)
                {
                    this.HashPrev[num2] = -1;
                    break;
                }
                num2 = this.HashPrev[num2] & MaxValue;
            }
        }

        /// <summary>
        /// Encodes from Ready up to Phase - HeaderMarker - 2, leaving a lookahead margin, with one
        /// step of lazy matching. After a match at Ready it searches from Ready+1; if that match is
        /// longer, the current byte goes out as a literal and the later match is taken. Returns
        /// true when the block writer is full, with Ready past the symbols already added. At the
        /// margin it returns false if deferTail is set; otherwise FlushRemaining encodes the rest
        /// and it returns true.
        /// </summary>
        private bool CompressWindow(bool deferTail)
        {
            // 258 is the longest length that DEFLATE can code.
            this.MatchLimit = 0x102;
            int num = this.Phase - HeaderMarker - 2;
            bool flag = false;
            while (base.Ready < num)
            {
                int num4;
                int num6 = this.Hash(this.Spare[base.Ready], this.Spare[base.Ready + 1], this.Spare[base.Ready + 2]);
                this.BestLength = 0;
                if (this.HashHead[num6] != -1)
                {
                    this.FindLongestMatch(num6, 0);
                }
                // Only matches of 3 or more are coded; shorter results go to the literal branch.
                if (this.BestLength > 2)
                {
                    int num3 = this.BestLength;
                    num6 = this.Hash(this.Spare[base.Ready + 1], this.Spare[base.Ready + 2], this.Spare[base.Ready + 3]);
                    if (this.HashHead[num6] != -1)
                    {
                        // BestLength still holds num3 here, so the search from Ready+1 only
                        // replaces it with a strictly longer match.
                        this.FindLongestMatch(num6, 1);
                        if (num3 < this.BestLength)
                        {
                            this.InsertHash(this.Spare[base.Ready], this.Spare[base.Ready + 1], this.Spare[base.Ready + 2], base.Ready);
                            flag = this.BlockEncoder.AddLiteral(this.Spare[base.Ready++] & 0xff);
                            if (flag)
                            {
                                return true;
                            }
                        }
                    }
                    // Ready may already have moved on by one if the later match won. The match is
                    // added at the current Ready either way, with BestPosition from whichever
                    // search found it.
                    this.InsertHash(this.Spare[base.Ready], this.Spare[base.Ready + 1], this.Spare[base.Ready + 2], base.Ready);
                    flag = this.BlockEncoder.AddMatch(this.BestLength, base.Ready - this.BestPosition);
                    int num5 = base.Ready + this.BestLength;
                    base.Ready++;
                    // When the writer is full, the covered bytes are skipped without hashing them,
                    // so Ready lands at the match end for the next call.
                    if (flag)
                    {
                        base.Ready = num5;
                        return true;
                    }
                    // Hashes every position inside the match so later searches can start from
                    // them.
                    while (base.Ready < num5)
                    {
                        int num7 = ((((this.Spare[base.Ready] << 6) ^ (this.Spare[base.Ready + 1] << 3)) ^ this.Spare[base.Ready + 2]) & 0x3fff);
                        num4 = this.HashHead[num7];
                        this.HashHead[num7] = (short) base.Ready;
                        this.HashPrev[base.Ready] = (short) num4;
                        base.Ready++;
                    }
                }
                else
                {
                    int num8 = ((((this.Spare[base.Ready] << 6) ^ (this.Spare[base.Ready + 1] << 3)) ^ this.Spare[base.Ready + 2]) & 0x3fff);
                    num4 = this.HashHead[num8];
                    this.HashHead[num8] = (short) base.Ready;
                    this.HashPrev[base.Ready] = (short) num4;
                    flag = this.BlockEncoder.AddLiteral(this.Spare[base.Ready++] & 0xff);
                }
                if (flag)
                {
                    return true;
                }
            }
            if (deferTail)
            {
                return false;
            }
            this.FlushRemaining();
            return true;
        }

        /// <summary>
        /// Runs base.Reset, clears the block writer, and marks every hash slot and link empty.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.BlockEncoder.Reset();
            for (int i = 0; i < HashSize; i++)
            {
                this.HashHead[i] = -1;
            }
            for (int j = 0; j < MaxValue; j++)
            {
                this.HashPrev[j] = -1;
            }
        }

        /// <summary>
        /// Produces output one step at a time. Pending bits in the coder always come first.
        /// Otherwise new input is pulled into the window, and a block is written if CompressWindow
        /// fills the writer. Status 1 and 3 force the rest of the window out: 1 writes a final
        /// block, flushes the coder and moves to 2, while 3 writes a non-final block and goes back
        /// to 0. In status 2 only pending output is returned; otherwise 0 means nothing was
        /// produced.
        /// </summary>
        public override int Transform(byte[] buffer, int offset, int count)
        {
            if (!base.coder.IsEmpty())
            {
                return this.ReadInto(buffer, offset, count);
            }
            if (base.inputPos < base.inputLimit)
            {
                this.FillWindow();
            }
            // Compresses only while at least HeaderMarker bytes lie ahead of Ready, so matches can
            // look forward.
            if ((base.Ready + HeaderMarker) <= this.Phase)
            {
                bool flag = this.CompressWindow(true);
                if (flag)
                {
                    this.BlockEncoder.WriteBlock(base.coder, false);
                    this.BlockEncoder.Reset();
                    return this.ReadInto(buffer, offset, count);
                }
            }
            if ((base.Status == 1) || (base.Status == 3))
            {
                this.CompressWindow(false);
                // The writer filled before the window was used up. That block goes out non-final
                // and the status stays set, so a later call continues.
                if (base.Ready != this.Phase)
                {
                    this.BlockEncoder.WriteBlock(base.coder, false);
                    this.BlockEncoder.Reset();
                    return this.ReadInto(buffer, offset, count);
                }
                this.BlockEncoder.WriteBlock(base.coder, base.Status == 1);
                this.BlockEncoder.Reset();
                if (base.Status == 1)
                {
                    base.coder.Flush();
                }
                base.Status = (base.Status == 1) ? 2 : 0;
                return this.ReadInto(buffer, offset, count);
            }
            if (base.Status == 2)
            {
                return this.ReadInto(buffer, offset, count);
            }
            return 0;
        }

        /// <summary>
        /// Encodes the tail of the window without lazy matching. MatchLimit is cut to the bytes
        /// left so a match cannot read past Phase; with 100 bytes left it becomes 100. The last two
        /// bytes have no three-byte hash and go out as literals. Returns early, with Ready
        /// advanced, if the block writer fills.
        /// </summary>
        private void FlushRemaining()
        {
            bool flag = true;
            while (base.Ready < (this.Phase - 2))
            {
                int num = this.Hash(this.Spare[base.Ready], this.Spare[base.Ready + 1], this.Spare[base.Ready + 2]);
                this.BestLength = 0;
                if (this.HashHead[num] != -1)
                {
                    this.MatchLimit = ((this.Phase - base.Ready) < 0x102) ? (this.Phase - base.Ready) : 0x102;
                    this.FindLongestMatch(num, 0);
                }
                this.InsertHash(this.Spare[base.Ready], this.Spare[base.Ready + 1], this.Spare[base.Ready + 2], base.Ready);
                if (this.BestLength >= 3)
                {
                    flag = this.BlockEncoder.AddMatch(this.BestLength, base.Ready - this.BestPosition);
                    int num3 = base.Ready + this.BestLength;
                    base.Ready++;
                    while (base.Ready < num3)
                    {
                        // Positions within two bytes of Phase are not hashed, since three bytes
                        // would run past the data.
                        if (base.Ready < (this.Phase - 2))
                        {
                            this.InsertHash(this.Spare[base.Ready], this.Spare[base.Ready + 1], this.Spare[base.Ready + 2], base.Ready);
                        }
                        base.Ready++;
                    }
                }
                else
                {
                    flag = this.BlockEncoder.AddLiteral(this.Spare[base.Ready++] & 0xff);
                }
                if (flag)
                {
                    return;
                }
            }
            while (base.Ready < this.Phase)
            {
                flag = this.BlockEncoder.AddLiteral(this.Spare[base.Ready++] & 0xff);
                if (flag)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Makes room in the window, then appends input. If the window plus unread input would
        /// reach MaxValue and Ready is past 32768, the window is rebased so the 32768 bytes before
        /// Ready stay as history. srcOffset is Ready - 32768, and the hash tables, Ready and Phase
        /// are all lowered by it together. The count is then taken from SpecialFolderEntry.Minimum
        /// over the free space, the unread input and two constants. The data is placed at Phase,
        /// and Phase and inputPos both advance by that count.
        /// </summary>
        private void FillWindow()
        {
            if ((((this.Phase + base.inputLimit) - base.inputPos) >= MaxValue) && (base.Ready > 0x8000))
            {
                int srcOffset = base.Ready - 0x8000;
                ArrayUtil.m(base.Spare, srcOffset, base.Spare, 0, this.Phase - srcOffset);
                this.SlideHashTables(srcOffset);
                base.Ready -= srcOffset;
                this.Phase -= srcOffset;
            }
            int count = SpecialFolderEntry.Minimum(MaxValue - this.Phase, base.inputLimit - base.inputPos, 0x3ef, 0x3f8);
            ArrayUtil.m(base.inputData, base.inputPos, base.Spare, this.Phase, count);
            this.Phase += count;
            base.inputPos += count;
        }

        public static int HashSize = 0x4000;
        internal DeflateBlockWriter BlockEncoder;
        private int[] LevelChainLimits = new int[6];
        internal int ChainLimit = 80;
        /// <summary>
        /// Caps match length in FindLongestMatch; CompressWindow sets it to 258 and FlushRemaining
        /// may lower it.
        /// </summary>
        internal int MatchLimit;
        internal short[] HashHead;
        internal short[] HashPrev;
        /// <summary>
        /// BestLength and BestPosition carry FindLongestMatch's result back to the caller.
        /// </summary>
        internal int BestLength;
        internal int BestPosition;
    }
}
