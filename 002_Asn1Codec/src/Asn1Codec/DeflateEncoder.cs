/*
 * Compresses bytes with an LZ77-style search that feeds a Huffman block encoder. A three-byte hash
 * indexes chains of earlier window positions. DeflateBlock walks from Step toward the filled end
 * of Window (Level), asks FindLongestMatch for the longest earlier copy, and passes either a match
 * or a literal to BlockEncoder. Process drives the work: while Bits holds output it only calls
 * WriteBytes; otherwise it tops up Window from Input, runs a pass, and flushes a block whenever
 * the block encoder returns true. HashHead, PrevChain, Step and Level must stay consistent, so
 * FillWindow rebases them all together when it slides the window.
 */
using MelmeTro.help.odata;

namespace Asn1Codec
{
    internal sealed class DeflateEncoder : CodecBase
    {
        /// <summary>
        /// Collects literals and matches. A true return from AddLiteral or AddMatch makes the
        /// passes stop at once, and Process then flushes this encoder into Bits and resets it.
        /// </summary>
        internal DeflateEncoder2 BlockEncoder;
        internal int MaxMatchLength;
        /// <summary>
        /// Head of each hash chain, indexed by the 14-bit hash. It holds the most recent window
        /// position with that hash, or -1 when the chain is empty.
        /// </summary>
        internal short[] HashHead;
        /// <summary>
        /// Indexed by window position, it holds the previous position with the same hash, or -1.
        /// HashHead and PrevChain together form linked lists that run from newest to oldest.
        /// </summary>
        internal short[] PrevChain;
        /// <summary>
        /// These are outputs of FindLongestMatch. The caller sets BestMatchLength to 0 before a
        /// fresh search, and a search only replaces both values with a strictly longer match.
        /// </summary>
        internal int BestMatchLength;
        internal int MatchStart;
        /// <summary>
        /// Chain budget for compression levels 1 to 6, chosen by SetCompressionLevel; a larger
        /// budget examines more candidates per position.
        /// </summary>
        private int[] chainLimits = new int[]
        {
            6,
            20,
            45,
            80,
            200,
            DefaultLimit
        };

        /// <summary>
        /// The default budget equals the entry for level 4 in chainLimits.
        /// </summary>
        internal int ChainLimit = 80;

        public DeflateEncoder()
        {
            BlockEncoder = new DeflateEncoder2();
            Bits = new BitWriter();
            State = 0;
            TotalIn = 0L;
            Window = new byte[MaxChunk];
            Step = 0;
            this.Level = 0;
            HashHead = new short[WindowSize];
            // Every slot starts at -1, meaning that no chain exists yet.
            for (int i = 0; i < WindowSize; i++)
            {
                HashHead[i] = -1;
            }
            PrevChain = new short[MaxChunk];
            for (int i = 0; i < MaxChunk; i++)
            {
                PrevChain[i] = -1;
            }
            Reset();
        }

        /// <summary>
        /// Starts a fresh stream by clearing the base state, the pending block and both hash
        /// tables. Positions left over in the tables would otherwise point at data that is no
        /// longer in the window.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            BlockEncoder.Reset();
            for (int i = 0; i < WindowSize; i++)
            {
                HashHead[i] = -1;
            }
            for (int i = 0; i < MaxChunk; i++)
            {
                PrevChain[i] = -1;
            }
        }

        /// <summary>
        /// Clamps level to the range 1–6 and then picks the chain budget. For example, 0 becomes 1
        /// (budget 6) and 9 becomes 6 (DefaultLimit).
        /// </summary>
        public void SetCompressionLevel(int level)
        {
            if (level < 1)
            {
                level = 1;
            }
            if (level > 6)
            {
                level = 6;
            }
            ChainLimit = chainLimits[level - 1];
        }

        /// <summary>
        /// Mixes three bytes into a 14-bit hash in the range 0..16383, which matches the size of
        /// HashHead. For bytes 1, 2, 3 the hash is 64 ^ 16 ^ 3 = 83. DeflateBlock inlines the same
        /// formula, so the two copies must change together.
        /// </summary>
        private int HashOf(int first, int second, int third)
        {
            return (first << 6 ^ second << 3 ^ third) & 16383;
        }

        /// <summary>
        /// Pushes position onto the front of its hash chain, saving the old head in
        /// PrevChain[position] before the head is replaced.
        /// </summary>
        private void InsertHash(int first, int second, int third, int position)
        {
            int hash = (first << 6 ^ second << 3 ^ third) & 16383;
            int previous = (int)HashHead[hash];
            HashHead[hash] = (short)position;
            PrevChain[position] = (short)previous;
        }

        /// <summary>
        /// Rebases both tables after the window has moved down by offset bytes. A head below offset
        /// points at discarded data and becomes -1; any other head shifts down. With offset 1000, a
        /// head of 1500 becomes 500 and a head of 800 becomes -1. Masking -1 with MaxChunk yields
        /// MaxChunk, which marks an empty entry.
        /// </summary>
        private void SlideHashes(int offset)
        {
            for (int i = 0; i < WindowSize; i++)
            {
                int head = (HashHead[i] & MaxChunk);
                if (head != MaxChunk)
                {
                    if (head < offset)
                    {
                        HashHead[i] = -1;
                    }
                    else
                    {
                        HashHead[i] -= (short)offset;
                    }
                }
            }
            // PrevChain entries from offset up to the Step before the move shift down by offset.
            // Links that point into discarded data are cut to -1.
            for (int i = offset; i < Step; i++)
            {
                int previous = (PrevChain[i] & MaxChunk);
                if (previous != MaxChunk && previous >= offset)
                {
                    PrevChain[i - offset] = (short)(previous - offset);
                }
                else
                {
                    PrevChain[i - offset] = -1;
                }
            }
        }

        /// <summary>
        /// Walks the chain for hash, looking for the longest earlier copy of the bytes at Step +
        /// lookahead. Candidates must lie within 32768 bytes back and within the ChainLimit budget.
        /// The search keeps the caller's BestMatchLength, so with lookahead 1 only a match longer
        /// than the one found at Step is recorded.
        /// </summary>
        private void FindLongestMatch(int hash, int lookahead)
        {
            int remaining = ChainLimit;
            int candidate = (HashHead[hash] & MaxChunk);
            int current = this.Step + lookahead;
            while (candidate != MaxChunk && candidate >= current - 32768 && remaining-- > 0)
            {
                // A candidate can only beat the current best if it also agrees at index
                // BestMatchLength, so that byte is checked before the full comparison.
                if (Window[candidate + this.BestMatchLength] == Window[current + this.BestMatchLength])
                {
                    int length;
                    for (length = 0; length < this.MaxMatchLength && Window[candidate + length] == Window[current + length]; length++)
                    {
                    }
                    if (length > this.BestMatchLength)
                    {
                        this.BestMatchLength = length;
                        this.MatchStart = candidate;
                        // A match of MaxMatchLength cannot be bettered, so the search ends here.
                        if (length == this.MaxMatchLength)
                        {
                            break;
                        }
                    }
                }
                // When the budget runs out, the chain is cut after this candidate, so later
                // searches through this chain stop here as well.
                if (--remaining == 0)
                {
                    PrevChain[candidate] = -1;
                    break;
                }
                candidate = (PrevChain[candidate] & MaxChunk);
            }
        }

        /// <summary>
        /// Encodes positions from Step up to Marker + 2 bytes before Level, using one-step lazy
        /// matching. It returns true as soon as the block encoder reports true, with Step already
        /// past everything given to the encoder. With partial false, FlushRemaining also encodes
        /// the tail and the result is true.
        /// </summary>
        private bool DeflateBlock(bool partial)
        {
            bool result = false;
            int limit = this.Level - Marker - 2;
            // 258 is the longest match DEFLATE can encode. FlushRemaining may lower the limit near
            // the end of the data, so it is set again here.
            MaxMatchLength = 258;
            while (Step < limit)
            {
                int hash = this.HashOf(Window[Step], Window[Step + 1], Window[Step + 2]);
                this.BestMatchLength = 0;
                if (HashHead[hash] != -1)
                {
                    FindLongestMatch(hash, 0);
                }
                // Only a match of at least three bytes is encoded, and before it is taken the next
                // position is tried as well.
                if (this.BestMatchLength > 2)
                {
                    int previousLength = this.BestMatchLength;
                    hash = this.HashOf(Window[Step + 1], Window[Step + 2], Window[Step + 3]);
                    if (HashHead[hash] != -1)
                    {
                        FindLongestMatch(hash, 1);
                        // Lazy match: if Step + 1 has a longer match, the byte at Step is emitted
                        // as a literal and the longer match is encoded below from the advanced
                        // Step. For example, a 4-byte match at Step and a 7-byte match at Step + 1
                        // produce one literal followed by a 7-byte match.
                        if (previousLength < this.BestMatchLength)
                        {
                            InsertHash(Window[Step], Window[Step + 1], Window[Step + 2], Step);
                            result = this.BlockEncoder.AddLiteral((Window[Step++] & 255));
                            if (result)
                            {
                                return true;
                            }
                        }
                    }
                    InsertHash(Window[Step], Window[Step + 1], Window[Step + 2], Step);
                    // The distance is measured back from the current Step to MatchStart; after a
                    // lazy literal, Step has already moved on by one.
                    result = this.BlockEncoder.AddMatch(this.BestMatchLength, Step - this.MatchStart);
                    int end = Step + this.BestMatchLength;
                    Step++;
                    if (result)
                    {
                        // When the block has filled, the positions covered by the match are
                        // skipped without being hashed.
                        Step = end;
                        return true;
                    }
                    // Every position covered by the match is hashed, so later searches can find
                    // it.
                    while (Step < end)
                    {
                        hash = (Window[Step] << 6 ^ Window[Step + 1] << 3 ^ Window[Step + 2]) & 16383;
                        int previous = (int)HashHead[hash];
                        HashHead[hash] = (short)Step;
                        PrevChain[Step] = (short)previous;
                        Step++;
                    }
                }
                else
                {
                    hash = (Window[Step] << 6 ^ Window[Step + 1] << 3 ^ Window[Step + 2]) & 16383;
                    int previous = (int)HashHead[hash];
                    HashHead[hash] = (short)Step;
                    PrevChain[Step] = (short)previous;
                    result = this.BlockEncoder.AddLiteral((Window[Step++] & 255));
                }
                if (result)
                {
                    return true;
                }
            }
            // A partial pass leaves the tail for later input; a final pass encodes the tail now
            // and always returns true.
            if (partial)
            {
                result = false;
            }
            else
            {
                this.FlushRemaining();
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Encodes the tail from Step to Level once no more input will arrive. While three bytes
        /// remain, positions are hashed and matched, with the match length capped at Level - Step
        /// (100 bytes left caps it at 100). The last one or two bytes are emitted as literals.
        /// Returns early when the block encoder reports true, which leaves Step short of Level.
        /// </summary>
        private void FlushRemaining()
        {
            bool flag = true;
            while (Step < this.Level - 2)
            {
                int hash = this.HashOf(Window[Step], Window[Step + 1], Window[Step + 2]);
                this.BestMatchLength = 0;
                if (HashHead[hash] != -1)
                {
                    MaxMatchLength = ((this.Level - Step < 258) ? (this.Level - Step) : 258);
                    FindLongestMatch(hash, 0);
                }
                InsertHash(Window[Step], Window[Step + 1], Window[Step + 2], Step);
                if (this.BestMatchLength >= 3)
                {
                    flag = this.BlockEncoder.AddMatch(this.BestMatchLength, Step - this.MatchStart);
                    int end = Step + this.BestMatchLength;
                    Step++;
                    while (Step < end)
                    {
                        // Positions within two bytes of Level do not have three bytes to hash, so
                        // they are not inserted.
                        if (Step < this.Level - 2)
                        {
                            InsertHash(Window[Step], Window[Step + 1], Window[Step + 2], Step);
                        }
                        Step++;
                    }
                }
                else
                {
                    flag = this.BlockEncoder.AddLiteral((Window[Step++] & 255));
                }
                if (flag)
                {
                    return;
                }
            }
            while (Step < this.Level)
            {
                flag = this.BlockEncoder.AddLiteral((Window[Step++] & 255));
                if (flag)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Moves input into Window. If the window plus the pending input would reach MaxChunk and
        /// Step is past 32768, the data before Step - 32768 is dropped, keeping 32768 bytes of
        /// history for match distances. For example, Step 40000 gives offset 7232, after which Step
        /// is 32768, and Level and the hash tables drop by the same amount.
        /// </summary>
        private void FillWindow()
        {
            if (this.Level + InputEnd - InputPos >= MaxChunk && Step > 32768)
            {
                int offset = Step - 32768;
                Clock.c(Window, offset, Window, 0, this.Level - offset);
                this.SlideHashes(offset);
                Step -= offset;
                this.Level -= offset;
            }
            // The count taken here advances both Level and InputPos, keeping the window end and
            // the input cursor in step.
            int count = pg_apiformathtml_rst.MinimumOf(MaxChunk - this.Level, InputEnd - InputPos, 951, '\u038B');
            Clock.c(Input, InputPos, Window, this.Level, count);
            this.Level += count;
            InputPos += count;
        }

        /// <summary>
        /// Produces output into buffer. Pending bits are written first. Otherwise input is moved
        /// in, a partial pass runs when at least Marker bytes lie beyond Step, and a filled block
        /// is flushed and written. States 1 and 3 finish all buffered data: state 1 ends with a
        /// final block, flushes the leftover bits and moves to 2, while state 3 returns to 0. State
        /// 2 only writes what is left, and any other state returns 0.
        /// </summary>
        public override int Process(byte[] buffer, int offset, int count)
        {
            int result;
            if (!this.Bits.IsEmpty())
            {
                result = WriteBytes(buffer, offset, count);
            }
            else
            {
                if (InputPos < InputEnd)
                {
                    FillWindow();
                }
                if (Step + Marker <= this.Level)
                {
                    bool flag = this.DeflateBlock(true);
                    if (flag)
                    {
                        this.BlockEncoder.Flush(this.Bits, false);
                        this.BlockEncoder.Reset();
                        result = WriteBytes(buffer, offset, count);
                        return result;
                    }
                }
                if (State == 1 || State == 3)
                {
                    this.DeflateBlock(false);
                    // If Step is short of Level, the block filled before the tail was done. This
                    // block is flushed as non-final, and the rest waits for the next call.
                    if (Step != this.Level)
                    {
                        this.BlockEncoder.Flush(this.Bits, false);
                        this.BlockEncoder.Reset();
                        result = WriteBytes(buffer, offset, count);
                    }
                    else
                    {
                        // Only State 1 marks this block as the last one.
                        this.BlockEncoder.Flush(this.Bits, this.State == 1);
                        this.BlockEncoder.Reset();
                        if (this.State == 1)
                        {
                            this.Bits.FlushBits();
                        }
                        this.State = ((this.State == 1) ? 2 : 0);
                        result = WriteBytes(buffer, offset, count);
                    }
                }
                else if (this.State == 2)
                {
                    result = WriteBytes(buffer, offset, count);
                }
                else
                {
                    result = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// Number of HashHead entries; the 16383 mask keeps every hash below this value.
        /// </summary>
        public static int WindowSize = 16384;
    }
}
