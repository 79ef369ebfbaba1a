/*
 * Computes SHA-1 digests as a HashAlgorithm subclass. HashCore copies input into a 64-byte block
 * buffer and calls Transform each time the block fills. HashFinal has Pad build the final one or
 * two blocks, then writes the five chaining words out as 20 big-endian bytes. The methods share
 * the work field (chaining words, fill offset, low bit count and round schedule) along with buf
 * and highBits. Initialize loads the starting words and clears the counters, and Copy builds a new
 * instance holding every field's values so a hash in progress can be continued separately.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers
{
    internal sealed class Sha1Algorithm : HashAlgorithm
    {
        private const int BLOCK_SIZE_BYTES = 64;

        private const int DIGEST_BLOCK_SIZE_BYTES = 20;

        /// <summary>
        /// Holds the bytes of the current 64-byte block until it is full; work.Offset counts how
        /// many are filled.
        /// </summary>
        private byte[] buf;

        private uint highBits; // Upper 32 bits of the message length in bits.

        /// <summary>
        /// Set by HashFinal, so a later HashFinal skips padding and rebuilds the digest from the
        /// chaining words already in work.Buffer.
        /// </summary>
        private bool finalized;

        /// <summary>
        /// Buffer holds the chaining words, Offset the fill count of buf, Total the low 32 bits of
        /// the message length in bits, and Block the round schedule.
        /// </summary>
        private NotEqualsElement.WorkState work;

        public Sha1Algorithm()
        {
            work = new NotEqualsElement.WorkState();
            // 20 bytes divided by 4 gives five 32-bit chaining words.
            work.Buffer = new uint[DIGEST_BLOCK_SIZE_BYTES / sizeof(uint)];
            work.Offset = 0;
            buf = new byte[BLOCK_SIZE_BYTES]; /* The buffer is as large as one block. */
            this.highBits = 0;
            work.Total = 0;
            finalized = false;
            // Transform reuses these 80 words as the expanded schedule for every block.
            work.Block = new uint[80];

            this.HashSizeValue = DIGEST_BLOCK_SIZE_BYTES * 8; /* SHA-1 produces a 160bit/20byte hash. */

            try
            {
                // Any exception from this call is swallowed, so construction still succeeds.
                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 863, '\u0376');
            }
            catch (Exception)
            {
            }
        }

        // Performs a deep clone
        public object Copy()
        {
            // The new instance gets its own arrays from the constructor, and the loops below copy
            // values into them rather than sharing references.
            Sha1Algorithm that = new Sha1Algorithm();

            for (int i = 0; i < this.work.Buffer.Length; ++i)
            {
                that.work.Buffer[i] = this.work.Buffer[i];
            }

            that.work.Offset = this.work.Offset;

            for (int i = 0; i < this.buf.Length; ++i)
            {
                that.buf[i] = this.buf[i];
            }

            that.highBits = this.highBits;
            that.work.Total = this.work.Total;
            that.finalized = this.finalized;

            for (int i = 0; i < this.work.Block.Length; ++i)
            {
                that.work.Block[i] = this.work.Block[i];
            }

            return that;
        }

        public override void Initialize()
        {
            this.work.Total = 0;   /* Start with 0 databits. */
            this.highBits = 0;
            this.work.Offset = 0;
            // These are the standard SHA-1 starting words; buf keeps its bytes because Offset 0
            // already marks it empty.
            work.Buffer[0] = 0x67452301;
            work.Buffer[1] = 0xefcdab89;
            work.Buffer[2] = 0x98badcfe;
            work.Buffer[3] = 0x10325476;
            work.Buffer[4] = 0xc3d2e1f0;
            finalized = false;
        }

        protected override byte[] HashFinal()
        {
            if (!finalized)
            {
                // Pad processes the last one or two blocks, leaving the digest in work.Buffer.
                this.Pad();

                // Clearing the block and counters drops message data, while the chaining words
                // stay so the digest can still be read.
                for (int i = 0; i < BLOCK_SIZE_BYTES; ++i)
                {
                    buf[i] = 0;
                }

                this.work.Total = 0;
                this.highBits = 0;

                finalized = true;
            }

            HashValue = new byte[DIGEST_BLOCK_SIZE_BYTES];

            for (int i = 0; i < HashValue.Length; ++i)
            {
                // Each word is written most significant byte first: for i = 5, the byte comes from
                // word 1 shifted right by 16, its second-highest byte.
                HashValue[i] = (byte)(work.Buffer[i >> 2] >> 8 * (3 - (i & 0x3)));
            }

            return HashValue;
        }

        /*
        * round constants K for SHA-1
        */
        private static uint[] RoundConstants =
        {
        0x5a827999, // K 0 = 5a827999	( 0 <= t <= 19)
        0x6ed9eba1, // K 1 = 6ed9eba1	(20 <= t <= 39)
        0x8f1bbcdc, // K 2 = 8f1bbcdc	(40 <= t <= 59)
        0xca62c1d6, // K 3 = ca62c1d6	(60 <= t <= 79)
        };

        protected override void HashCore(
            byte[] data,
            int offset,
            int length)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // Input may span many blocks, so each pass copies at most the space left in buf.
            while (length > 0)
            {
                /* Figure out how many octets we are getting, but no more than
                 * we can fit into buf.
                 */

                int chunk = Math.Min(length, BLOCK_SIZE_BYTES - work.Offset);

                /* Copy the bytes in. */
                Array.Copy(data, offset, buf, work.Offset, chunk);

                /* Update count of outstanding bytes. */
                offset += chunk;
                length -= chunk;
                work.Offset += chunk;

                /* Track the message length in bits, carrying into the upper word. */

                uint bitsum = work.Total + (uint)(chunk * 8);

                // A wrap of the low word shows as bitsum < Total. For example, Total 0xFFFFFFF8
                // plus one byte gives 0, so highBits is incremented. If highBits also wraps to 0,
                // the method returns without storing the count or transforming.
                if (bitsum < work.Total && ++this.highBits == 0)
                {
                    return;
                }

                work.Total = bitsum;

                /* If we've hit a full buffer of data transform it
                 * into our digest. 
                 */

                if (work.Offset == BLOCK_SIZE_BYTES)
                {
                    // Transform sets Offset back to 0, so the next pass starts a new block.
                    Transform();
                }
            }
        }

        private void Transform()
        {
            int t;

            // Loads the block as 16 big-endian words: bytes 01 02 03 04 become 0x01020304.
            for (t = 0; t < 16; ++t)
            {
                work.Block[t] = (uint)((((uint)this.buf[t * 4]) << 24) & 0xFF000000);
                work.Block[t] |= (uint)((((uint)this.buf[(t * 4) + 1]) << 16) & 0x00FF0000);
                work.Block[t] |= (uint)((((uint)this.buf[(t * 4) + 2]) << 8) & 0x0000FF00);
                work.Block[t] |= (uint)((((uint)this.buf[(t * 4) + 3]) << 0) & 0x000000FF);
            }

            // Expands the schedule to 80 words by XORing four earlier words and rotating the
            // result left by one bit.
            for (t = 16; t < 80; ++t)
            {
                uint val = work.Block[t - 3] ^ work.Block[t - 8] ^ work.Block[t - 14] ^ work.Block[t - 16];
                work.Block[t] = (val << 1) | (val >> 31);
            }

            uint a = this.work.Buffer[0];
            uint b = this.work.Buffer[1];
            uint c = this.work.Buffer[2];
            uint d = this.work.Buffer[3];
            uint e = this.work.Buffer[4];
            uint temp;
            // Rounds 0 to 19 use the choice function, taking c's bits where b is 1 and d's bits
            // where b is 0.
            for (t = 0; t < 20; ++t)
            {
                temp = ((a << 5) | (a >> 27)) + (((b) & (c)) | ((~b) & (d))) + e + work.Block[t] + RoundConstants[0];
                e = d;
                d = c;
                c = (b << 30) | (b >> 2);
                b = a;
                a = temp;
            }
            // Rounds 20 to 39 use the XOR parity of b, c and d.
            for (; t < 40; ++t)
            {
                temp = ((a << 5) | (a >> 27)) + (b ^ c ^ d) + e + work.Block[t] + RoundConstants[1];
                e = d;
                d = c;
                c = (b << 30) | (b >> 2);
                b = a;
                a = temp;
            }
            // Rounds 40 to 59 take the bitwise majority of b, c and d.
            for (; t < 60; ++t)
            {
                temp = ((a << 5) | (a >> 27)) + ((b & c) | (b & d) | (c & d)) + e + work.Block[t] + RoundConstants[2];
                e = d;
                d = c;
                c = (b << 30) | (b >> 2);
                b = a;
                a = temp;
            }
            // Rounds 60 to 79 repeat the parity function with the last constant.
            for (; t < 80; ++t)
            {
                temp = ((a << 5) | (a >> 27)) + (b ^ c ^ d) + e + work.Block[t] + RoundConstants[3];
                e = d;
                d = c;
                c = (b << 30) | (b >> 2);
                b = a;
                a = temp;
            }

            // Adding the round results to the chaining words, with 32-bit wraparound, carries the
            // state into the next block.
            this.work.Buffer[0] += a;
            this.work.Buffer[1] += b;
            this.work.Buffer[2] += c;
            this.work.Buffer[3] += d;
            this.work.Buffer[4] += e;
            // Marks buf empty so HashCore and Pad refill it from the start.
            this.work.Offset = 0;
        }

        private void Pad()
        {
            // The 0x80 marker and the 8-byte length fit in this block only if Offset is at most
            // 55. At 60, the marker goes at 60, zeros fill 61 to 63, and the length goes into an
            // extra block.
            if (work.Offset > 55)
            {
                /* we'll need another 64 byte chunk */
                buf[work.Offset++] = 0x80;

                while (work.Offset < BLOCK_SIZE_BYTES)
                {
                    buf[work.Offset++] = 0;
                }

                Transform();
                // Transform has reset Offset to 0, so this zeroes bytes 0 to 55 of the extra
                // block.
                while (work.Offset < 56)
                {
                    buf[work.Offset++] = 0;
                }
            }
            else
            {
                // With Offset 3, the marker goes at 3 and zeros fill 4 to 55.
                buf[work.Offset++] = 0x80;

                while (work.Offset < 56)
                {
                    buf[work.Offset++] = 0;
                }
            }

            /* Append the 64bit value. */

            this.buf[56] = (byte)(this.highBits >> 24);
            this.buf[57] = (byte)(this.highBits >> 16);
            this.buf[58] = (byte)(this.highBits >> 8);
            this.buf[59] = (byte)(this.highBits);
            // Bytes 60 to 63 hold the low word, most significant byte first; for a 3-byte message
            // Total is 24, so byte 63 is 0x18.
            this.buf[60] = (byte)(this.work.Total >> 24);
            this.buf[61] = (byte)(this.work.Total >> 16);
            this.buf[62] = (byte)(this.work.Total >> 8);
            this.buf[63] = (byte)(this.work.Total);

            /* Transform once more to get the data into the state. */
            Transform();
        }
    }
}
