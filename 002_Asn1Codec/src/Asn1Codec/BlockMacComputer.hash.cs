/*
 * Computes a 16-byte message authentication tag with 130-bit arithmetic modulo 2^130 − 5. LoadKey
 * splits a 32-byte key into a clamped multiplier r and an additive pad. Update streams input
 * through ProcessBlock, which buffers partial input and hands whole 16-byte blocks to BlockUpdate.
 * Finish runs doFinal, which pads the last partial block, fully reduces the accumulator, adds the
 * pad and serializes the tag. The key, accumulator, partial-block buffer and its count are shared
 * instance state, so calls must go construction or Reset, then LoadKey, then any number of
 * Updates, then Finish, then GetTag.
 */
using System;
using System.Security.Cryptography;
using System.Collections;

namespace Asn1Codec
{
    internal sealed class BlockMacComputer
    {
        /// <summary>
        /// Bytes per processed block and per tag. It is also the length of each key half, since
        /// LoadKey reads r from the first 16 key bytes and the pad from the next 16.
        /// </summary>
        public const int BlockSize = 16;
        public const int KeyBits = 128;
        /// <summary>
        /// Moves bit 31 of the branch-free carry expression in BlockUpdate down to a carry value of
        /// 0 or 1.
        /// </summary>
        private const int CarryShift = 31;

        /// <summary>
        /// Number of bytes held in buffer waiting for a full block. It stays in 0..15 between
        /// calls, because ProcessBlock hands a block to BlockUpdate as soon as 16 bytes are
        /// present.
        /// </summary>
        private int bufferedCount;
        /// <summary>
        /// Second key half as four little-endian words. It is added to the fully reduced
        /// accumulator only at the end, to form the tag.
        /// </summary>
        private uint[] pad;
        /// <summary>
        /// First key half as four little-endian words after clamping; it is the multiplier applied
        /// to the accumulator after every block.
        /// </summary>
        private uint[] r;
        /// <summary>
        /// Running 130-bit value in five 32-bit little-endian limbs. Limb 4 holds bits 128 and up,
        /// and the partial reduction in BlockUpdate keeps it small.
        /// </summary>
        private uint[] accumulator;
        private byte[] buffer;
        /// <summary>
        /// Last tag produced by Finish; it is empty before that and again after Reset.
        /// </summary>
        private byte[] tag;

        public BlockMacComputer()
        {
            this.pad = new uint[4];
            this.r = new uint[4];
            this.accumulator = new uint[5];
            this.bufferedCount = 0;
            this.buffer = new byte[BlockMacComputer.BlockSize];  //This is the input buffer
            this.tag = new byte[0];
            this.Reset();
        }

        /// <summary>
        /// Returns the object to its just-constructed state. The key is zeroed too, so LoadKey must
        /// be called again before the next message.
        /// </summary>
        public void Reset()
        {
            //reset this object
            this.bufferedCount = 0;

            //clear input buffer
            for (int i = 0; i < BlockMacComputer.BlockSize; ++i)
                this.buffer[i] = 0;

            //clear the key
            for (int i = 0; i < 4; ++i)
                this.pad[i] = this.r[i] = 0;

            //reset the accumulator
            for (int i = 0; i < 5; ++i)
                this.accumulator[i] = 0;

            this.tag = new byte[0];
        }

        public void Restart()
        {
            this.Reset();
        }

        /// <summary>
        /// Expects at least 32 bytes: bytes 0–15 become r and bytes 16–31 become the pad, each read
        /// as four little-endian words. A shorter key makes LoadWords index past the end of the
        /// array. The return value is always 0.
        /// </summary>
        public int LoadKey(byte[] key)
        {
            this.LoadWords(key, 0, BlockMacComputer.BlockSize, this.r);
            this.LoadWords(key, BlockMacComputer.BlockSize, BlockMacComputer.BlockSize, this.pad);
            this.applyMask();
            return 0;
        }

        /// <summary>
        /// Can be called repeatedly with pieces of any size. The result matches one call with the
        /// concatenated bytes, because partial blocks carry over in buffer between calls.
        /// </summary>
        public void Update(byte[] input, int offset, int length)
        {
            this.ProcessBlock(input, offset, length, this);
        }

        public void UpdateFromStart(byte[] input, int length)
        {
            this.Update(input, 0, length);
        }

        /// <summary>
        /// Must follow the last Update. It alters the accumulator and does not clear bufferedCount,
        /// so Reset and LoadKey are needed before another message.
        /// </summary>
        public void Finish()
        {
            this.tag = this.doFinal(this);
        }

        /// <summary>
        /// Returns the stored array itself, which is empty before Finish.
        /// </summary>
        public byte[] GetTag()
        {
            return this.tag;
        }

        /// <summary>
        /// Buffer the inputs into sets of 16 bytes
        /// then process the full blocks
        /// </summary>
        /// <param name="data">byte[] the data to be processed</param>
        /// <param name="offset">int offset of where to start</param>
        /// <param name="length">int the length to process</param>
        /// <param name="state">BlockMacComputer the object that is doing the processing</param>
        private void ProcessBlock(byte[] data, int offset, int length, BlockMacComputer state)
        {
            // Null input throws even when length is 0, because this check comes before the length
            // test.
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (length == 0)
            {
                return;
            }
            int remainder, needed;
            // Bytes left over from earlier calls must be finished into a whole block before any
            // new input is processed directly. This keeps block boundaries at multiples of 16
            // across calls.
            if (state.bufferedCount > 0)
            {
                //complete the partially filled buffer first
                needed = BlockMacComputer.BlockSize - state.bufferedCount;
                // Example: with 10 bytes buffered, needed is 6. A 20-byte input completes the
                // block and leaves 14 bytes for the code below. A 4-byte input only raises
                // bufferedCount to 14 and returns.
                if (length >= needed)
                {
                    ArrayCopier.s<Array, Array>(
                        data,
                        offset,
                        state.buffer, state.bufferedCount,
                        needed, '\u013b', 311);

                    // The completed block is a full message block, so hibit 1 adds 2^128 to its
                    // value.
                    this.BlockUpdate(
                        state.buffer, BlockMacComputer.BlockSize, 0, 0x00000001, state
                    );

                    offset = offset + needed;
                    length = length - needed;
                }
                else
                {
                    ArrayCopier.s<Array, Array>(
                        data,
                        offset,
                        state.buffer, state.bufferedCount,
                        length, '\u034e', 834
                    );
                    state.bufferedCount += length;
                    return;
                }
            }
            // Whole blocks are processed straight from the caller's array, and only a tail of
            // fewer than 16 bytes is kept. For example, 37 remaining bytes give two blocks (32
            // bytes) and a remainder of 5.
            remainder = length % BlockMacComputer.BlockSize;
            length = length - remainder;
            if (length >= BlockMacComputer.BlockSize)
            {
                this.BlockUpdate(data, length, offset, 1, state);
                offset = offset + length;
            }
            if (remainder > 0)
            {
                ArrayCopier.s<Array, Array>(
                    data,
                    offset,
                    state.buffer, 0,
                    remainder, 'p', 124
                );
            }
            // Also covers a remainder of 0, which clears the count after input that ends exactly
            // on a block boundary.
            state.bufferedCount = remainder;
        }

        private byte[] doFinal(BlockMacComputer state)
        {
            uint[] reduced = new uint[5];
            uint mask;
            ulong sum;
            int i;
            // Only a partial block gets padding. A message that ends on a block boundary adds
            // nothing here, because its last block was already absorbed with hibit 1.
            if (state.bufferedCount > 0)
            {
                //terminate the last partial block with a 1 byte and zero the rest
                state.buffer[state.bufferedCount++] = 1;
                for (i = state.bufferedCount; i < BlockMacComputer.BlockSize; ++i)
                    state.buffer[i] = 0;

                // hibit is 0 because the 1 byte written above already marks the end of the data
                // inside the 128 bits.
                this.BlockUpdate(state.buffer, BlockMacComputer.BlockSize, 0, 0x00000000, state);
            }

            //compute the accumulator plus 5
            reduced[0] = (uint)(sum = ((ulong)state.accumulator[0] & 0xFFFFFFFFUL) + 5UL);
            // Each line adds the carry out of the previous 32-bit limb, held in the upper half of
            // sum. The top limb keeps its overflow past bit 129, so reduced[4] >> 2 becomes
            // nonzero once accumulator plus 5 reaches 2^130.
            reduced[1] = (uint)(sum = ((ulong)state.accumulator[1] & 0xFFFFFFFFUL) + (sum >> 32));
            reduced[2] = (uint)(sum = ((ulong)state.accumulator[2] & 0xFFFFFFFFUL) + (sum >> 32));
            reduced[3] = (uint)(sum = ((ulong)state.accumulator[3] & 0xFFFFFFFFUL) + (sum >> 32));
            reduced[4] = state.accumulator[4] + (uint)(sum >> 32);

            //generate a mask of all 1s or all 0s, based on whether the sum reached 2^130
            mask = 0u - (reduced[4] >> 2);

            //AND the mask for the relevant bits
            reduced[0] &= mask;
            reduced[1] &= mask;
            reduced[2] &= mask;
            reduced[3] &= mask;

            //negate the mask and and it 
            mask = ~mask;
            // This is a branch-free select. With the mask all ones, the accumulator keeps its
            // value. With it all zeros, the accumulator takes the low 128 bits of accumulator plus
            // 5. Example: an accumulator of 2^130 − 3 plus 5 is 2^130 + 2, so the low limbs become
            // 2, which is the value modulo 2^130 − 5.
            state.accumulator[0] =
                (state.accumulator[0] & mask) | reduced[0];
            state.accumulator[1] =
                (state.accumulator[1] & mask) | reduced[1];
            state.accumulator[2] =
                (state.accumulator[2] & mask) | reduced[2];
            state.accumulator[3] =
                (state.accumulator[3] & mask) | reduced[3];

            //add the pad to form the tag
            sum =
                ((ulong)state.accumulator[0] & 0xFFFFFFFFUL) +
                ((ulong)state.pad[0] & 0xFFFFFFFFUL);
            state.accumulator[0] = (uint)sum;
            sum =
                ((ulong)state.accumulator[1] & 0xFFFFFFFFUL) +
                (sum >> 32) +
                ((ulong)state.pad[1] & 0xFFFFFFFFUL);
            state.accumulator[1] = (uint)sum;
            sum =
                ((ulong)state.accumulator[2] & 0xFFFFFFFFUL) +
                (sum >> 32) +
                ((ulong)state.pad[2] & 0xFFFFFFFFUL);
            state.accumulator[2] = (uint)sum;
            sum =
                ((ulong)state.accumulator[3] & 0xFFFFFFFFUL) +
                (sum >> 32) +
                ((ulong)state.pad[3] & 0xFFFFFFFFUL);
            // The carry out of this top sum is dropped, so the pad is added modulo 2^128. Limb 4
            // is not part of the tag.
            state.accumulator[3] = (uint)sum;

            // Stores and returns the same array, so Finish and GetTag refer to one instance.
            state.tag = this.getCurrentFilterMap(state.accumulator);
            return state.tag;
        }

        /// <summary>
        /// Convert the four ints into 16 bytes (little-endian)
        /// </summary>
        private byte[] getCurrentFilterMap(uint[] data_lengths)
        {
            int i;
            int j;
            byte[] tmpl;
            tmpl = new byte[BlockMacComputer.BlockSize];
            i = 0;
            j = 0;
            // Exactly four words are read, so only limbs 0–3 of the five-limb accumulator reach
            // the tag. For example, a limb of 0x04030201 becomes the bytes 01 02 03 04.
            while (j < 16)
            {
                tmpl[j++] = (byte)(data_lengths[i] & 0x000000ff);
                tmpl[j++] = (byte)((data_lengths[i] >> 8) & 0x000000ff);
                tmpl[j++] = (byte)((data_lengths[i] >> 16) & 0x000000ff);
                tmpl[j++] = (byte)((data_lengths[i] >> 24) & 0x000000ff);
                ++i;
            }
            return tmpl;
        }

        /// <summary>
        /// Read little-endian words from the data
        /// </summary>
        /// <param name="data">byte[] the source bytes</param>
        /// <param name="offset">int the value of where to start on the data</param>
        /// <param name="length">int the number of bytes to read</param>
        /// <param name="words">uint[] the words to fill</param>
        private void LoadWords(byte[] data, int offset, int length, uint[] words)
        {
            // length becomes the end position. Words are read four bytes at a time, so length
            // should be a multiple of 4, and words must have room for length / 4 entries.
            length += offset;
            int i = 0;
            int position = offset;
            while (position < length)
            {
                words[i] =
                    (uint)(data[position++] & 0x000000FF
                    | ((data[position++] << 8) & 0x0000FF00)
                    | ((data[position++] << 16) & 0x00FF0000)
                    | ((data[position++] << 24) & 0xFF000000));
                i++;
            }
        }

        /// <summary>
        /// Clamp the r value
        /// </summary>
        private void applyMask()
        {
            // Clears the top four bits of every word and the low two bits of words 1–3. The
            // cleared low bits make r[1..3] divisible by 4, so BlockUpdate's r + r/4 is exact. The
            // cleared top bits keep the 64-bit column sums in BlockUpdate small.
            this.r[0] &= 0x0FFFFFFF;
            this.r[1] &= 0x0FFFFFFC;
            this.r[2] &= 0x0FFFFFFC;
            this.r[3] &= 0x0FFFFFFC;
        }

        /// <summary>
        /// add each 16 byte block to the 130-bit accumulator
        /// and multiply by r modulo 2^130 - 5
        /// </summary>
        /// <param name="input">byte[] the packet that should be processed
        /// the values are in little-endian format for this program
        /// </param>
        /// <param name="length">int the value of the length to process</param>
        /// <param name="offset">int the value of where to start on the data</param>
        /// <param name="hibit">uint the value to apply into bit 128+ of 130 bit int</param>
        /// <param name="state">BlockMacComputer the object containing the values</param>
        private void BlockUpdate(byte[] input, int length, int offset, uint hibit, BlockMacComputer state)
        {
            ulong sum;

            // These are 5/4 of r[1..3]. A limb product whose positions add to 4 or more lands at
            // 2^128 or above, and 2^128 = 2^130 / 4 ≡ 5/4 modulo 2^130 − 5, so those terms use
            // these pre-scaled values. Example: r[1] = 8 gives 8 + 2 = 10.
            uint rValue2 = state.r[1] + (state.r[1] >> 2);
            uint rValue3 = state.r[2] + (state.r[2] >> 2);
            uint rValue4 = state.r[3] + (state.r[3] >> 2);
            // Only whole blocks are processed; any trailing length under 16 is not read here.
            while (length >= BlockMacComputer.BlockSize)
            {
                //read the 16 bytes as four little-endian words and add them to the accumulator
                uint word =
                (uint)(input[offset++] & 0x000000FF
                | ((input[offset++] << 8) & 0x0000FF00)
                | ((input[offset++] << 16) & 0x00FF0000)
                | ((input[offset++] << 24) & 0xFF000000));
                sum =
                    ((ulong)state.accumulator[0] & 0xFFFFFFFFUL) + ((ulong)word & 0xFFFFFFFFUL);
                state.accumulator[0] =
                    (uint)sum;

                word =
                (uint)(input[offset++] & 0x000000FF
                | ((input[offset++] << 8) & 0x0000FF00)
                | ((input[offset++] << 16) & 0x00FF0000)
                | ((input[offset++] << 24) & 0xFF000000));
                sum = ((ulong)state.accumulator[1] & 0xFFFFFFFFUL) +
                    (sum >> 32) +
                    ((ulong)word & 0xFFFFFFFFUL);
                state.accumulator[1] =
                    (uint)sum;
                word =
                    (uint)(input[offset++] & 0x000000FF
                    | ((input[offset++] << 8) & 0x0000FF00)
                    | ((input[offset++] << 16) & 0x00FF0000)
                    | ((input[offset++] << 24) & 0xFF000000));
                sum =
                    ((ulong)state.accumulator[2] & 0xFFFFFFFFUL) + (sum >> 32) +
                    ((ulong)word & 0xFFFFFFFFUL);
                state.accumulator[2] =
                    (uint)sum;
                word =
                    (uint)(input[offset++] & 0x000000FF
                    | ((input[offset++] << 8) & 0x0000FF00)
                    | ((input[offset++] << 16) & 0x00FF0000)
                    | ((input[offset++] << 24) & 0xFF000000));
                sum =
                    ((ulong)state.accumulator[3] & 0xFFFFFFFFUL) + (sum >> 32) +
                    ((ulong)word & 0xFFFFFFFFUL);
                state.accumulator[3] =
                    (uint)sum;
                // The carry out of limb 3 and hibit land in bits 128 and up. A hibit of 1 sets bit
                // 128 for a full message block.
                state.accumulator[4] +=
                    (uint)(sum >> 32) + hibit;

                // Schoolbook product of the five-limb accumulator by the four-limb r, with wrapped
                // terms folded back through the 5/4 factors. d0..d3 collect the columns for limbs
                // 0–3 as 64-bit sums.
                ulong
                d0 =
                    ((ulong)state.accumulator[0] & 0xFFFFFFFFUL) * (ulong)state.r[0] +
                    ((ulong)state.accumulator[1] & 0xFFFFFFFFUL) * (ulong)rValue4 +
                    ((ulong)state.accumulator[2] & 0xFFFFFFFFUL) * (ulong)rValue3 +
                    ((ulong)state.accumulator[3] & 0xFFFFFFFFUL) * (ulong)rValue2;
                ulong
                d1 =
                    ((ulong)state.accumulator[0] & 0xFFFFFFFFUL) * (ulong)state.r[1] +
                    ((ulong)state.accumulator[1] & 0xFFFFFFFFUL) * (ulong)state.r[0] +
                    ((ulong)state.accumulator[2] & 0xFFFFFFFFUL) * (ulong)rValue4 +
                    ((ulong)state.accumulator[3] & 0xFFFFFFFFUL) * (ulong)rValue3 +
                    ((ulong)state.accumulator[4]) * (ulong)rValue2;
                ulong
                d2 =
                    ((ulong)state.accumulator[0] & 0xFFFFFFFFUL) * (ulong)state.r[2] +
                    ((ulong)state.accumulator[1] & 0xFFFFFFFFUL) * (ulong)state.r[1] +
                    ((ulong)state.accumulator[2] & 0xFFFFFFFFUL) * (ulong)state.r[0] +
                    ((ulong)state.accumulator[3] & 0xFFFFFFFFUL) * (ulong)rValue4 +
                    ((ulong)state.accumulator[4]) * (ulong)rValue3;
                ulong
                d3 =
                    ((ulong)state.accumulator[0] & 0xFFFFFFFFUL) * (ulong)state.r[3] +
                    ((ulong)state.accumulator[1] & 0xFFFFFFFFUL) * (ulong)state.r[2] +
                    ((ulong)state.accumulator[2] & 0xFFFFFFFFUL) * (ulong)state.r[1] +
                    ((ulong)state.accumulator[3] & 0xFFFFFFFFUL) * (ulong)state.r[0] +
                    ((ulong)state.accumulator[4]) * (ulong)rValue4;
                // The top limb times r[0] belongs at position 4 (bits 128 and up), so it goes
                // straight into limb 4 rather than into any of d0..d3.
                state.accumulator[4] *= state.r[0];
                // Each column keeps its low 32 bits and passes its upper 32 bits on to the next
                // column; the last carry is added to limb 4.
                state.accumulator[0] = (uint)d0;
                state.accumulator[1] = (uint)(d1 += (d0 >> 32));
                state.accumulator[2] = (uint)(d2 += (d1 >> 32));
                state.accumulator[3] = (uint)(d3 += (d2 >> 32));
                state.accumulator[4] += (uint)(d3 >> 32);
                //perform a fast partial reduction modulo 2^130 - 5
                uint valueChanged =
                    (state.accumulator[4] >> 2)
                    + (state.accumulator[4] & ~3u);
                // valueChanged is 5 times the part of limb 4 above bit 1, since x >> 2 plus x with
                // its low two bits cleared equals 5·(x >> 2). It replaces bits 130 and up because
                // 2^130 ≡ 5. Example: limb 4 = 13 gives 3 + 12 = 15, and limb 4 becomes 1.
                state.accumulator[4] &= 3;

                //propagate carry
                state.accumulator[0] += valueChanged;
                // Branch-free carry out of the addition just made. Bit 31 of this expression is 1
                // exactly when limb 0 wrapped, so the shift yields 0 or 1 for the next limb.
                valueChanged = (state.accumulator[0] ^ ((state.accumulator[0] ^ valueChanged) | ((state.accumulator[0] - valueChanged) ^ valueChanged))) >> CarryShift;
                state.accumulator[1] += valueChanged;
                valueChanged = (state.accumulator[1] ^ ((state.accumulator[1] ^ valueChanged) | ((state.accumulator[1] - valueChanged) ^ valueChanged))) >> CarryShift;
                state.accumulator[2] += valueChanged;
                valueChanged = (state.accumulator[2] ^ ((state.accumulator[2] ^ valueChanged) | ((state.accumulator[2] - valueChanged) ^ valueChanged))) >> CarryShift;
                state.accumulator[3] += valueChanged;
                valueChanged = (state.accumulator[3] ^ ((state.accumulator[3] ^ valueChanged) | ((state.accumulator[3] - valueChanged) ^ valueChanged))) >> CarryShift;
                // The final carry can leave limb 4 at 4. The next block's reduction or the
                // comparison in doFinal deals with that bit.
                state.accumulator[4] += valueChanged;
                length = length - BlockMacComputer.BlockSize;
           }
        }

        internal sealed class LookupTable
        {
            internal Hashtable Entries;

            internal LookupTable()
            {
            }
        }
    }
}
