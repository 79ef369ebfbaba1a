/*
 * Computes an MD4 digest: HashCore works through the input in chunks aimed at a 64-byte block,
 * advancing bufferOffset and totalLength, and runs ProcessBlock each time the block reaches 64
 * bytes. HashFinal appends the 0x80 marker, zero padding and the 64-bit bit length, processes the
 * last block, and emits the four state words as 16 bytes. ProcessBlock mixes the block into the
 * shared state array through three rounds of 16 steps and resets bufferOffset, so the block
 * buffer, bufferOffset and totalLength carry partial input between calls. Initialize loads the
 * starting state words and clears the counters, and HashFinal zeroes the state words afterwards,
 * so another digest needs Initialize to run first.
 */
using System;
using System.Net;
using System.Security.Cryptography;


namespace Asn1Codec
{

    // Declaration
    internal sealed partial class Md4Hash : HashAlgorithm
    {
        // Fields
        private const int S11 = 3;
        /// <summary>
        /// The S values match the rotation amounts written inline in ProcessBlock for each round
        /// and step position, and each R value is 32 minus its S, e.g. R11 = 29 = 32 - 3 and R34 =
        /// 17 = 32 - 15.
        /// </summary>
        private const int S12 = 7;
        private const int S13 = 11;
        private const int S14 = 19;
        private const int R11 = 29;
        private const int R12 = 25;
        private const int R13 = 21;
        private const int R14 = 13;
        private const int S21 = 3;
        private const int S22 = 5;
        private const int S23 = 9;
        private const int S24 = 13;
        private const int R21 = 29;
        private const int R22 = 27;
        private const int R23 = 23;
        private const int R24 = 19;
        private const int S31 = 3;
        private const int S32 = 9;
        private const int S33 = 11;
        private const int S34 = 15;
        private const int R31 = 29;
        private const int R32 = 23;
        private const int R33 = 21;
        private const int R34 = 17;
        /// <summary>
        /// Four chaining words a, b, c, d; ProcessBlock adds each block's result into them, and
        /// HashFinal writes them out low byte first and then zeroes them.
        /// </summary>
        private uint[] state;
        /// <summary>
        /// Count of bytes held in buffer.KeyBytes, from 0 to 64; reaching 64 triggers ProcessBlock,
        /// which sets it back to 0.
        /// </summary>
        private int bufferOffset;
        /// <summary>
        /// Total bytes passed to HashCore since Initialize; HashFinal multiplies it by 8 to get the
        /// bit length stored in the last 8 block bytes.
        /// </summary>
        private long totalLength;
        /// <summary>
        /// KeyBytes is the 64-byte input block and KeyWords its 16 little-endian words, rebuilt by
        /// ProcessBlock for each block.
        /// </summary>
        private CommandHandlerBase.KeyState buffer;


        // Methods
        public Md4Hash()
            : base()
        {
            this.buffer = new CommandHandlerBase.KeyState();
            this.state = new uint[4];
            this.buffer.KeyBytes = new byte[0x40];
            this.buffer.KeyWords = new uint[0x10];
            this.bufferOffset = 0;
            this.totalLength = 0L;
            // 128 bits, matching the 16-byte digest HashFinal builds.
            this.HashSizeValue = 0x80;
            HashDigestField.InitializeHash<HashAlgorithm>(this, 173, '\u00f0');
        }

        /// <summary>
        /// KeyBytes is not cleared here: with bufferOffset at 0, all 64 bytes are written again
        /// before the next ProcessBlock.
        /// </summary>
        public override void Initialize()
        {
            this.totalLength = this.bufferOffset = 0;

            this.state[0] = 0x67452301;
            this.state[1] = 0xefcdab89;
            this.state[2] = 0x98badcfe;
            this.state[3] = 0x10325476;
        }

        protected override void HashCore(byte[] array, int str, int cbSize)
        {
            // Each pass takes num bytes from str into the block at bufferOffset and advances both
            // positions; num must not exceed 64 - bufferOffset, or bufferOffset would pass 64 and
            // the equality test below would never trigger ProcessBlock.
            while (cbSize > 0)
            {
                int num = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(cbSize, 64 - this.bufferOffset, 979, '\u03ef');

                Clock.c(array, str, this.buffer.KeyBytes, this.bufferOffset, num);
                cbSize -= num;
                str += num;
                totalLength += num;
                this.bufferOffset += num;

                // ProcessBlock resets bufferOffset to 0, so the next pass starts a new block.
                if (this.bufferOffset == 64)
                {
                    this.ProcessBlock();
                }
            }
        }

        protected override byte[] HashFinal()
        {
            // The 0x80 marker goes right after the data; there is always room, because HashCore
            // processes a block as soon as it is full, leaving bufferOffset below 64.
            this.buffer.KeyBytes[this.bufferOffset++] = 0x80;

            // Pad remainder of the byte block with zeros:  64 = 16 four-byte words
            if (this.bufferOffset > (64 - 8))
            {
                // More than 56 bytes used leaves no room for the 8-byte length, so this block is
                // zero-filled and processed, and the length goes into a fresh block.
                while (this.bufferOffset < 64)
                {
                    this.buffer.KeyBytes[this.bufferOffset++] = 0;
                }
                this.ProcessBlock();
            }

            // Zero-fill up to byte 56, leaving the last 8 bytes for the length. Example: 3 data
            // bytes plus the marker give bufferOffset 4, so bytes 4 to 55 become zero.
            while (this.bufferOffset < 64 - 8)
            {
                this.buffer.KeyBytes[this.bufferOffset++] = 0;
            }

            // Bytes to bits: 3 bytes become 24.
            this.totalLength *= 8;

            // Two passes write the 64-bit bit count low byte first, the low 32 bits and then the
            // high 32 bits; for 24 bits, byte 56 is 0x18 and bytes 57 to 63 are 0.
            while (this.bufferOffset < 64)
            {
                this.buffer.KeyBytes[this.bufferOffset++] = (byte)(this.totalLength & 0xff);
                this.buffer.KeyBytes[this.bufferOffset++] = (byte)((this.totalLength >> 8) & 0xff);
                this.buffer.KeyBytes[this.bufferOffset++] = (byte)((this.totalLength >> 16) & 0xff);
                this.buffer.KeyBytes[this.bufferOffset++] = (byte)((this.totalLength >> 24) & 0xff);
                this.totalLength = this.totalLength >> 32;
            }
            this.ProcessBlock();

            // Each state word is written low byte first, in the order a, b, c, d, and then zeroed.
            HashValue = new byte[16];

            int word, index;
            for (word = 0, index = 0; word < 4; word++)
            {
                this.HashValue[index++] = (byte)(this.state[word] & 0xff);
                this.HashValue[index++] = (byte)((this.state[word] >> 8) & 0xff);
                this.HashValue[index++] = (byte)((this.state[word] >> 16) & 0xff);
                this.HashValue[index++] = (byte)((this.state[word] >> 24) & 0xff);
                this.state[word] = 0;
            }
            return this.HashValue;
        }

        private void ProcessBlock() /* internal: 64-byte hashblock */
        {
            // The copies a, b, c, d are mixed so the block's result can be added to the incoming
            // state at the end.
            uint a = this.state[0], b = this.state[1], c = this.state[2], d = this.state[3];

            /* Convert the block bytes into 4-byte words */
            for (int i_block = 0, i_tmp = 0; i_block < 16; i_block++, i_tmp += 4)
            {
                // Byte 4i is the lowest byte of word i, so bytes 01 02 03 04 give 0x04030201.
                this.buffer.KeyWords[i_block] = (uint)(this.buffer.KeyBytes[i_tmp] & 0xff | this.buffer.KeyBytes[i_tmp + 1] << 8 & 0xff00 | this.buffer.KeyBytes[i_tmp + 2] << 0x10 & 0xff0000 | this.buffer.KeyBytes[i_tmp + 3] << 0x18 & 0xff000000);
            }

            #region Round 1 (Function1) (16 Rounds)
            // Round 1 step: (b & c | ~b & d) takes each bit from c where b has 1 and from d where
            // b has 0, adds the message word, then rotates left by 3, 7, 11 or 19; words are taken
            // in order 0 to 15.
            a += (b & c | ~b & d) + this.buffer.KeyWords[0];
            // On a uint, (x << n) | (x >> (32 - n)) is a left rotation by n bits.
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | ~a & c) + this.buffer.KeyWords[1];
            d = (d << 7) | (d >> (32 - 7));
            c += (d & a | ~d & b) + this.buffer.KeyWords[2];
            c = (c << 11) | (c >> (32 - 11));
            b += (c & d | ~c & a) + this.buffer.KeyWords[3];
            b = (b << 19) | (b >> (32 - 19));

            a += (b & c | ~b & d) + this.buffer.KeyWords[4];
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | ~a & c) + this.buffer.KeyWords[5];
            d = (d << 7) | (d >> (32 - 7));
            c += (d & a | ~d & b) + this.buffer.KeyWords[6];
            c = (c << 11) | (c >> (32 - 11));
            b += (c & d | ~c & a) + this.buffer.KeyWords[7];
            b = (b << 19) | (b >> (32 - 19));

            a += (b & c | ~b & d) + this.buffer.KeyWords[8];
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | ~a & c) + this.buffer.KeyWords[9];
            d = (d << 7) | (d >> (32 - 7));
            c += (d & a | ~d & b) + this.buffer.KeyWords[10];
            c = (c << 11) | (c >> (32 - 11));
            b += (c & d | ~c & a) + this.buffer.KeyWords[11];
            b = (b << 19) | (b >> (32 - 19));

            a += (b & c | ~b & d) + this.buffer.KeyWords[12];
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | ~a & c) + this.buffer.KeyWords[13];
            d = (d << 7) | (d >> (32 - 7));
            c += (d & a | ~d & b) + this.buffer.KeyWords[14];
            c = (c << 11) | (c >> (32 - 11));
            b += (c & d | ~c & a) + this.buffer.KeyWords[15];
            b = (b << 19) | (b >> (32 - 19));
            #endregion

            #region Round 2 (Function2) (16 Rounds)
            // Round 2 step: the bitwise majority of the three other registers plus the word and
            // 0x5a827999, rotated by 3, 5, 9 or 13; words go by column: 0, 4, 8, 12, then 1, 5, 9,
            // 13, and so on.
            a += (b & c | b & d | c & d) + this.buffer.KeyWords[0] + 0x5a827999;
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | a & c | b & c) + this.buffer.KeyWords[4] + 0x5a827999;
            d = (d << 5) | (d >> (32 - 5));
            c += (d & a | d & b | a & b) + this.buffer.KeyWords[8] + 0x5a827999;
            c = (c << 9) | (c >> (32 - 9));
            b += (c & d | c & a | d & a) + this.buffer.KeyWords[12] + 0x5a827999;
            b = (b << 13) | (b >> (32 - 13));

            a += (b & c | b & d | c & d) + this.buffer.KeyWords[1] + 0x5a827999;
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | a & c | b & c) + this.buffer.KeyWords[5] + 0x5a827999;
            d = (d << 5) | (d >> (32 - 5));
            c += (d & a | d & b | a & b) + this.buffer.KeyWords[9] + 0x5a827999;
            c = (c << 9) | (c >> (32 - 9));
            b += (c & d | c & a | d & a) + this.buffer.KeyWords[13] + 0x5a827999;
            b = (b << 13) | (b >> (32 - 13));

            a += (b & c | b & d | c & d) + this.buffer.KeyWords[2] + 0x5a827999;
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | a & c | b & c) + this.buffer.KeyWords[6] + 0x5a827999;
            d = (d << 5) | (d >> (32 - 5));
            c += (d & a | d & b | a & b) + this.buffer.KeyWords[10] + 0x5a827999;
            c = (c << 9) | (c >> (32 - 9));
            b += (c & d | c & a | d & a) + this.buffer.KeyWords[14] + 0x5a827999;
            b = (b << 13) | (b >> (32 - 13));

            a += (b & c | b & d | c & d) + this.buffer.KeyWords[3] + 0x5a827999;
            a = (a << 3) | (a >> (32 - 3));
            d += (a & b | a & c | b & c) + this.buffer.KeyWords[7] + 0x5a827999;
            d = (d << 5) | (d >> (32 - 5));
            c += (d & a | d & b | a & b) + this.buffer.KeyWords[11] + 0x5a827999;
            c = (c << 9) | (c >> (32 - 9));
            b += (c & d | c & a | d & a) + this.buffer.KeyWords[15] + 0x5a827999;
            b = (b << 13) | (b >> (32 - 13));
            #endregion

            #region Round 3 (Function3)  (16 Rounds)
            // Round 3 step: the XOR of the three other registers plus the word and 0x6ed9eba1,
            // rotated by 3, 9, 11 or 15; word order 0, 8, 4, 12, 2, 10, 6, 14, 1, 9, 5, 13, 3, 11,
            // 7, 15.
            a += (b ^ c ^ d) + this.buffer.KeyWords[0] + 0x6ed9eba1;
            a = (a << 3) | (a >> (32 - 3));
            d += (a ^ b ^ c) + this.buffer.KeyWords[8] + 0x6ed9eba1;
            d = (d << 9) | (d >> (32 - 9));
            c += (d ^ a ^ b) + this.buffer.KeyWords[4] + 0x6ed9eba1;
            // c >> 21 equals c >> (32 - 11), so this is still a rotation by 11.
            c = (c << 11) | (c >> 21);
            b += (c ^ d ^ a) + this.buffer.KeyWords[12] + 0x6ed9eba1;
            b = (b << 15) | (b >> (32 - 15));

            a += (b ^ c ^ d) + this.buffer.KeyWords[2] + 0x6ed9eba1;
            a = (a << 3) | (a >> (32 - 3));
            d += (a ^ b ^ c) + this.buffer.KeyWords[10] + 0x6ed9eba1;
            d = (d << 9) | (d >> (32 - 9));
            c += (d ^ a ^ b) + this.buffer.KeyWords[6] + 0x6ed9eba1;
            c = (c << 11) | (c >> 21);
            b += (c ^ d ^ a) + this.buffer.KeyWords[14] + 0x6ed9eba1;
            b = (b << 15) | (b >> (32 - 15));

            a += (b ^ c ^ d) + this.buffer.KeyWords[1] + 0x6ed9eba1;
            a = (a << 3) | (a >> (32 - 3));
            d += (a ^ b ^ c) + this.buffer.KeyWords[9] + 0x6ed9eba1;
            d = (d << 9) | (d >> (32 - 9));
            c += (d ^ a ^ b) + this.buffer.KeyWords[5] + 0x6ed9eba1;
            c = (c << 11) | (c >> 21);
            b += (c ^ d ^ a) + this.buffer.KeyWords[13] + 0x6ed9eba1;
            b = (b << 15) | (b >> (32 - 15));

            a += (b ^ c ^ d) + this.buffer.KeyWords[3] + 0x6ed9eba1;
            a = (a << 3) | (a >> (32 - 3));
            d += (a ^ b ^ c) + this.buffer.KeyWords[11] + 0x6ed9eba1;
            d = (d << 9) | (d >> (32 - 9));
            c += (d ^ a ^ b) + this.buffer.KeyWords[7] + 0x6ed9eba1;
            c = (c << 11) | (c >> 21);
            b += (c ^ d ^ a) + this.buffer.KeyWords[15] + 0x6ed9eba1;
            b = (b << 15) | (b >> (32 - 15));
            #endregion

            // Adding the block's result into the state, modulo 2^32, chains this block onto all
            // earlier ones.
            this.state[0] += a;
            this.state[1] += b;
            this.state[2] += c;
            this.state[3] += d;

            // Clearing the offset here lets HashCore and HashFinal treat the block as empty after
            // every ProcessBlock call.
            this.bufferOffset = 0; /* waiting for new 64-byte hash block */
        }

        /* Nested Types*/

        internal sealed class Options
        {
            internal bool Enabled, Inverted;
        }
    }
}
