/*
 * Computes an MD5 digest through the HashAlgorithm hooks: HashCore adds the input's bit count to a
 * 64-bit counter and runs Transform on Block once the input completes it, and on each further
 * whole 64-byte chunk, leaving the tail for Block. HashFinal pads the count up to 56 bytes mod 64
 * and feeds the padding and the pre-padding bit count back through HashCore, then encodes the four
 * state words. The state words, the counter and Block live in one buffers object shared by all
 * methods; Initialize loads the starting values, and Clone copies all three arrays into a fresh
 * instance mid-hash.
 */
using System;
using System.Security.Cryptography;
using MelmeTro.Formatters;


namespace Asn1Codec
{

    // Declaration
    internal sealed class Md5Hash : HashAlgorithm
    {
        // Fields
        private const int S11 = 7;
        /// <summary>
        /// Left-rotation amounts for Transform: Sxy is used in round x at step position y, so round
        /// 1 rotates a, d, c, b by 7, 12, 17 and 22.
        /// </summary>
        private const int S12 = 12;
        private const int S13 = 17;
        private const int S14 = 22;
        private const int S21 = 5;
        private const int S22 = 9;
        private const int S23 = 14;
        private const int S24 = 20;
        private const int S31 = 4;
        private const int S32 = 11;
        private const int S33 = 16;
        private const int S34 = 23;
        private const int S41 = 6;
        private const int S42 = 10;
        private const int S43 = 15;
        private const int S44 = 21;
        /// <summary>
        /// Words holds the four state words, Schedule the processed length in bits as a low and
        /// high 32-bit pair, and Block the buffered bytes not yet transformed.
        /// </summary>
        private SingleValueNotNullFormatter.KeyBuffers buffers;


        // Methods
        public Md5Hash()
        {
            this.buffers = new SingleValueNotNullFormatter.KeyBuffers();

            {
                this.buffers.Words = new uint[4];

                this.buffers.Schedule = new uint[2];

                this.buffers.Block = new byte[64];

                // 128 bits, the 16 bytes Encode makes from the four state words.
                this.HashSizeValue = 128;

                // Any exception from this call is caught and discarded, so construction still
                // completes with the arrays above in place.
                try
                {
                    HashDigestField.InitializeHash<HashAlgorithm>(this, 86, '\u000b');
                }
                catch (Exception exception)
                {
                }
            }
        }

        public object Clone()
        {
            // The new instance's constructor allocates its own arrays and each element is copied
            // in, so the clone continues the same hash independently; writing to one never changes
            // the other.
            Md5Hash copy = new Md5Hash();

            for (int i = 0; i < this.buffers.Words.Length; i++)

            {
                copy.buffers.Words[i] = this.buffers.Words[i];
            }

            for (int j = 0; j < this.buffers.Schedule.Length; j++)

            {
                copy.buffers.Schedule[j] = this.buffers.Schedule[j];
            }

            for (int k = 0; k < this.buffers.Block.Length; k++) { copy.buffers.Block[k] = this.buffers.Block[k]; }

            return copy;
        }

        public override void Initialize()
        {
            // Zeroing the bit count also sets the block index that HashCore derives from it to 0.
            this.buffers.Schedule[0] = this.buffers.Schedule[1] = 0;

            this.buffers.Words[0] = 0x67452301;
            this.buffers.Words[1] = 0xefcdab89;
            this.buffers.Words[2] = 0x98badcfe;
            this.buffers.Words[3] = 0x10325476;

            for (int i = 0; i < this.buffers.Block.Length; i++)
            {
                this.buffers.Block[i] = 0;
            }
        }

        public uint[] GetState()
        {
            // Returns the live state array, not a copy: writes to it change the running hash.
            return this.buffers.Words;
        }

        protected override void HashCore(byte[] array, int str, int cbSize)
        {
            {
                int i;
                // Bytes already buffered: the bit count divided by 8, modulo 64. Example: 600 bits
                // are 75 bytes, so index is 11.
                int index = (int)(this.buffers.Schedule[0] >> 3) & 0x3F;
                // This input's bit count is added to the low word; a sum smaller than the addend
                // means it wrapped past 2^32, so the high word takes the carry.
                if ((this.buffers.Schedule[0] += (uint)(cbSize << 3)) < (uint)(cbSize << 3))
                {
                    this.buffers.Schedule[1]++;
                }
                // cbSize >> 29 is the part of cbSize * 8 above 32 bits, which cbSize << 3 dropped;
                // e.g. cbSize 0x20000000 shifts to 0 above and adds 1 here, for 2^32 bits in all.
                this.buffers.Schedule[1] += (uint)(cbSize >> 29);

                // Transform as many times as possible.
                int PartLen;
                // PartLen is the room left in Block; Block is transformed only when the input can
                // fill it. Example: index 60 and cbSize 100 give PartLen 4; Block is completed and
                // transformed, bytes 4 to 67 form one chunk, and the last 32 bytes go to Block at
                // index 0.
                if (cbSize >= (PartLen = (64 - index)))
                {
                    Clock.c(array, str, this.buffers.Block, index, PartLen);
                    Transform(this.buffers.Block);
                    // i + 63 < cbSize means a whole 64-byte chunk remains from i; each chunk
                    // reaches Transform in a new 64-byte array rather than through Block.
                    for (i = PartLen; i + 64 - 1 < cbSize; i += 64)
                    {
                        byte[] dataBytes = new byte[64];

                        Clock.c(array, i + str, dataBytes, 0, dataBytes.Length);
                        Transform(dataBytes);
                    }
                    // Block was just transformed, so the tail starts it anew.
                    index = 0;
                }
                else
                {
                    // Input too short to complete Block: the call below targets Block at index
                    // with all cbSize bytes, and no transform runs.
                    i = 0;
                }

                // Buffer remaining input
                Clock.c(array, str + i, this.buffers.Block, index, cbSize - i);
            }
        }

        protected override byte[] HashFinal()
        {
            // The count is encoded before padding, because the HashCore calls below add the
            // padding's own bits to Schedule.
            byte[] bits = Encode(this.buffers.Schedule);

            uint index, padLen;

            index = (this.buffers.Schedule[0] >> 3) & 0x3F;
            // Padding brings the buffered count to 56 mod 64, leaving exactly 8 bytes for the
            // count. Example: index 60 gives 60 bytes, 60 + 60 = 120 = 64 + 56; index 56 gives a
            // full 64; index 0 gives 56.
            padLen = (index < 56) ? (56 - index) : (120 - index);

            byte[] padding = new byte[padLen];
            // The first padding byte is the 0x80 marker; the rest are zero.
            padding[0] = 128;

            for (int i = 1; i < padLen; i++)
            {
                padding[i] = 0;
            }

            // Padding then the 8-byte count: the second call ends exactly on a block boundary, so
            // Transform runs on the last block and nothing stays buffered.
            HashCore(padding, 0, padding.Length);
            HashCore(bits, 0, bits.Length);

            // The state words are written low byte first to form the 16-byte digest; the state is
            // left as it is, so Initialize is needed before reuse.
            HashValue = Encode(this.buffers.Words);
            return HashValue;
        }
        private void Transform(byte[] block)
        {
            uint a = this.buffers.Words[0];
            uint b = this.buffers.Words[1];
            uint c = this.buffers.Words[2];
            uint d = this.buffers.Words[3];
            // The block is read as 16 little-endian words; then 64 steps in four rounds each add a
            // function of the other three registers, a message word and a constant, rotate left,
            // and add the next register.
            uint[] X = Decode(block);
            a += (b & c | ~b & d) + X[0] + 0xd76aa478;
            // Because - binds tighter than >>, a >> 32 - S11 is a >> (32 - S11), so this is a left
            // rotation by 7.
            a = (a << S11) | (a >> 32 - S11);
            a += b;
            d += (a & b | ~a & c) + X[1] + 0xe8c7b756;
            d = (d << S12) | (d >> 32 - S12);
            d += a;
            c += (d & a | ~d & b) + X[2] + 0x242070db;
            c = (c << S13) | (c >> 32 - S13);
            c += d;
            b += (c & d | ~c & a) + X[3] + 0xc1bdceee;
            b = (b << S14) | (b >> 32 - S14);
            b += c;
            a += (b & c | ~b & d) + X[4] + 0xf57c0faf;
            a = (a << S11) | (a >> 32 - S11);
            a += b;
            d += (a & b | ~a & c) + X[5] + 0x4787c62a;
            d = (d << S12) | (d >> 32 - S12);
            d += a;
            c += (d & a | ~d & b) + X[6] + 0xa8304613;
            c = (c << S13) | (c >> 32 - S13);
            c += d;
            b += (c & d | ~c & a) + X[7] + 0xfd469501;
            b = (b << S14) | (b >> 32 - S14);
            b += c;
            a += (b & c | ~b & d) + X[8] + 0x698098d8;
            a = (a << S11) | (a >> 32 - S11);
            a += b;
            d += (a & b | ~a & c) + X[9] + 0x8b44f7af;
            d = (d << S12) | (d >> 32 - S12);
            d += a;
            c += (d & a | ~d & b) + X[10] + 0xffff5bb1;
            c = (c << S13) | (c >> 32 - S13);
            c += d;
            b += (c & d | ~c & a) + X[11] + 0x895cd7be;
            b = (b << S14) | (b >> 32 - S14);
            b += c;
            a += (b & c | ~b & d) + X[12] + 0x6b901122;
            a = (a << S11) | (a >> 32 - S11);
            a += b;
            d += (a & b | ~a & c) + X[13] + 0xfd987193;
            d = (d << S12) | (d >> 32 - S12);
            d += a;
            c += (d & a | ~d & b) + X[14] + 0xa679438e;
            c = (c << S13) | (c >> 32 - S13);
            c += d;
            b += (c & d | ~c & a) + X[15] + 0x49b40821;
            b = (b << S14) | (b >> 32 - S14);
            b += c;
            // Round 2: (b & d | c & ~d) takes b's bit where d has 1 and c's bit where d has 0;
            // words step by 5 from 1: 1, 6, 11, 0, 5, and so on.
            a += (b & d | c & ~d) + X[1] + 0xf61e2562;
            a = (a << S21) | (a >> (32 - S21));
            a += b;
            d += (a & c | b & ~c) + X[6] + 0xc040b340;
            d = (d << S22) | (d >> (32 - S22));
            d += a;
            c += (d & b | a & ~b) + X[11] + 0x265e5a51;
            c = (c << S23) | (c >> (32 - S23));
            c += d;
            b += (c & a | d & ~a) + X[0] + 0xe9b6c7aa;
            b = (b << S24) | (b >> (32 - S24));
            b += c;
            a += (b & d | c & ~d) + X[5] + 0xd62f105d;
            a = (a << S21) | (a >> (32 - S21));
            a += b;
            d += (a & c | b & ~c) + X[10] + 0x02441453;
            d = (d << S22) | (d >> (32 - S22));
            d += a;
            c += (d & b | a & ~b) + X[15] + 0xd8a1e681;
            c = (c << S23) | (c >> (32 - S23));
            c += d;
            b += (c & a | d & ~a) + X[4] + 0xe7d3fbc8;
            b = (b << S24) | (b >> (32 - S24));
            b += c;
            a += (b & d | c & ~d) + X[9] + 0x21e1cde6;
            a = (a << S21) | (a >> (32 - S21));
            a += b;
            d += (a & c | b & ~c) + X[14] + 0xc33707d6;
            d = (d << S22) | (d >> (32 - S22));
            d += a;
            c += (d & b | a & ~b) + X[3] + 0xf4d50d87;
            c = (c << S23) | (c >> (32 - S23));
            c += d;
            b += (c & a | d & ~a) + X[8] + 0x455a14ed;
            b = (b << S24) | (b >> (32 - S24));
            b += c;
            a += (b & d | c & ~d) + X[13] + 0xa9e3e905;
            a = (a << S21) | (a >> (32 - S21));
            a += b;
            d += (a & c | b & ~c) + X[2] + 0xfcefa3f8;
            d = (d << S22) | (d >> (32 - S22));
            d += a;
            c += (d & b | a & ~b) + X[7] + 0x676f02d9;
            c = (c << S23) | (c >> (32 - S23));
            c += d;
            b += (c & a | d & ~a) + X[12] + 0x8d2a4c8a;
            b = (b << S24) | (b >> (32 - S24));
            b += c;
            // Round 3: the XOR of the three other registers; words step by 3 from 5: 5, 8, 11, 14,
            // 1, and so on.
            a += (b ^ c ^ d) + X[5] + 0xfffa3942;
            a = (a << S31) | (a >> (32 - S31));
            a += b;
            d += (a ^ b ^ c) + X[8] + 0x8771f681;
            d = (d << S32) | (d >> (32 - S32));
            d += a;
            c += (d ^ a ^ b) + X[11] + 0x6d9d6122;
            c = (c << S33) | (c >> (32 - S33));
            c += d;
            b += (c ^ d ^ a) + X[14] + 0xfde5380c;
            b = (b << S34) | (b >> (32 - S34));
            b += c;
            a += (b ^ c ^ d) + X[1] + 0xa4beea44;
            a = (a << S31) | (a >> (32 - S31));
            a += b;
            d += (a ^ b ^ c) + X[4] + 0x4bdecfa9;
            d = (d << S32) | (d >> (32 - S32));
            d += a;
            c += (d ^ a ^ b) + X[7] + 0xf6bb4b60;
            c = (c << S33) | (c >> (32 - S33));
            c += d;
            b += (c ^ d ^ a) + X[10] + 0xbebfbc70;
            b = (b << S34) | (b >> (32 - S34));
            b += c;
            a += (b ^ c ^ d) + X[13] + 0x289b7ec6;
            a = (a << S31) | (a >> (32 - S31));
            a += b;
            d += (a ^ b ^ c) + X[0] + 0xeaa127fa;
            d = (d << S32) | (d >> (32 - S32));
            d += a;
            c += (d ^ a ^ b) + X[3] + 0xd4ef3085;
            c = (c << S33) | (c >> (32 - S33));
            c += d;
            b += (c ^ d ^ a) + X[6] + 0x04881d05;
            b = (b << S34) | (b >> (32 - S34));
            b += c;
            a += (b ^ c ^ d) + X[9] + 0xd9d4d039;
            a = (a << S31) | (a >> (32 - S31));
            a += b;
            d += (a ^ b ^ c) + X[12] + 0xe6db99e5;
            d = (d << S32) | (d >> (32 - S32));
            d += a;
            c += (d ^ a ^ b) + X[15] + 0x1fa27cf8;
            c = (c << S33) | (c >> (32 - S33));
            c += d;
            b += (c ^ d ^ a) + X[2] + 0xc4ac5665;
            b = (b << S34) | (b >> (32 - S34));
            b += c;
            // Round 4: c ^ (b | ~d) and its rotations; words step by 7 from 0: 0, 7, 14, 5, 12,
            // and so on.
            a += (c ^ (b | ~d)) + X[0] + 0xf4292244;
            a = (a << S41) | (a >> (32 - S41));
            a += b;
            d += (b ^ (a | ~c)) + X[7] + 0x432aff97;
            d = (d << S42) | (d >> (32 - S42));
            d += a;
            c += (a ^ (d | ~b)) + X[14] + 0xab9423a7;
            c = (c << S43) | (c >> (32 - S43));
            c += d;
            b += (d ^ (c | ~a)) + X[5] + 0xfc93a039;
            b = (b << S44) | (b >> (32 - S44));
            b += c;
            a += (c ^ (b | ~d)) + X[12] + 0x655b59c3;
            a = (a << S41) | (a >> (32 - S41));
            a += b;
            d += (b ^ (a | ~c)) + X[3] + 0x8f0ccc92;
            d = (d << S42) | (d >> (32 - S42));
            d += a;
            c += (a ^ (d | ~b)) + X[10] + 0xffeff47d;
            c = (c << S43) | (c >> (32 - S43));
            c += d;
            b += (d ^ (c | ~a)) + X[1] + 0x85845dd1;
            b = (b << S44) | (b >> (32 - S44));
            b += c;
            a += (c ^ (b | ~d)) + X[8] + 0x6fa87e4f;
            a = (a << S41) | (a >> (32 - S41));
            a += b;
            d += (b ^ (a | ~c)) + X[15] + 0xfe2ce6e0;
            d = (d << S42) | (d >> (32 - S42));
            d += a;
            c += (a ^ (d | ~b)) + X[6] + 0xa3014314;
            c = (c << S43) | (c >> (32 - S43));
            c += d;
            b += (d ^ (c | ~a)) + X[13] + 0x4e0811a1;
            b = (b << S44) | (b >> (32 - S44));
            b += c;
            a += (c ^ (b | ~d)) + X[4] + 0xf7537e82;
            a = (a << S41) | (a >> (32 - S41));
            a += b;
            d += (b ^ (a | ~c)) + X[11] + 0xbd3af235;
            d = (d << S42) | (d >> (32 - S42));
            d += a;
            c += (a ^ (d | ~b)) + X[2] + 0x2ad7d2bb;
            c = (c << S43) | (c >> (32 - S43));
            c += d;
            b += (d ^ (c | ~a)) + X[9] + 0xeb86d391;
            b = (b << S44) | (b >> (32 - S44));
            b += c;
            // Adding into the state modulo 2^32 chains this block onto those before it.
            this.buffers.Words[0] += a;
            this.buffers.Words[1] += b;
            this.buffers.Words[2] += c;
            this.buffers.Words[3] += d;
        }
        private byte[] Encode(uint[] words)
        {
            // Each word becomes 4 bytes, low byte first; the (byte) casts keep only the low 8 bits
            // of each shift. Schedule gives 8 bytes, low word first, and Words gives the 16-byte
            // digest.
            int length = words.Length * 4;
            byte[] output = new byte[length];
            uint k = 0;
            for (int v = 0; k < length; v++)
            {
                output[k++] = (byte)(words[v]);
                output[k++] = (byte)(words[v] >> 8);
                output[k++] = (byte)(words[v] >> 16);
                output[k++] = (byte)(words[v] >> 24);
            }

            return output;
        }

        private uint[] Decode(byte[] b)
        {
            // Trailing bytes past a multiple of 4 are ignored; Transform always passes 64 bytes,
            // giving 16 words. Bytes 01 02 03 04 become 0x04030201.
            int count = b.Length / 4;
            uint[] words = new uint[count];
            uint h = 0, k = 0;
            for (; h < count; k += 4)
            {
                words[h]
                  = (uint)(b[k] & 0xff |
                            b[k + 1] << 8 & 0xff00 |
                            b[k + 2] << 16 & 0xff0000 |
                            b[k + 3] << 24 & 0xff000000);
                h++;
            }
            return words;
        }
        // Nested Types

        internal sealed class ScratchBuffer
        {
            internal char[] Characters;
        }
    }
}
