/*
 * Computes SHA-256 digests as a HashAlgorithm subclass and serves as the base for Sha224Algorithm.
 * HashCore feeds input one byte at a time into the 64-byte chunk buffer, counting message bits in
 * chunk.Checksum and highBits. Core runs on each full block to update the eight HashWords.
 * HashFinal calls Pad for the final one or two blocks, then writes HashWords big-endian for
 * HashSizeValue / 8 bytes, so a derived class can shorten the digest. CopyTo and Clone carry a
 * hash in progress into a new instance.
 */
using System;
using System.Security.Cryptography;

namespace Ciphers
{
    internal class Sha256Algorithm : HashAlgorithm
    {
        private const int BLOCK_SIZE_BYTES = 64;
        /// <summary>
        /// Eight chaining words, protected so Sha224Algorithm can load its own starting values.
        /// </summary>
        protected uint[] HashWords;
        /// <summary>
        /// Upper 32 bits of the message length in bits; chunk.Checksum holds the lower 32.
        /// </summary>
        private uint highBits;
        /// <summary>
        /// Data is the current block and Size its fill count. IsEncrypted marks that HashFinal has
        /// already padded, and IsFinal stops HashCore once the 64-bit length wraps.
        /// </summary>
        private AlternatePacketBuffer.ChunkState chunk;

        public Sha256Algorithm()
        {
            this.chunk = new AlternatePacketBuffer.ChunkState();
            this.HashWords = new uint[8];
            this.chunk.Size = 0;
            this.chunk.Data = new byte[BLOCK_SIZE_BYTES];

            this.highBits = 0;
            this.chunk.Checksum = 0;
            this.chunk.IsEncrypted = false;
            this.chunk.IsFinal = false;
            this.HashSizeValue = 256;

            try
            {
                // Any exception from this call is swallowed, so construction still succeeds.
                MelmeTro.BeldeVio.GetInfo.InitializeHash<HashAlgorithm>(this, 397, '\u01A4');
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Copies the chaining words, partial block, both length words and both flags into an
        /// existing instance's arrays. HashSizeValue is left to the clone's own constructor.
        /// </summary>
        protected void CopyTo(Sha256Algorithm clone)
        {
            for (int i = 0; i < this.HashWords.Length; ++i)
            {
                clone.HashWords[i] = this.HashWords[i];
            }
            clone.chunk.Size = this.chunk.Size;

            for (int i = 0; i < this.chunk.Data.Length; ++i)
            {
                clone.chunk.Data[i] = this.chunk.Data[i];
            }

            clone.highBits = this.highBits;
            clone.chunk.Checksum = this.chunk.Checksum;

            clone.chunk.IsEncrypted = this.chunk.IsEncrypted;
            clone.chunk.IsFinal = this.chunk.IsFinal;

        }

        /// <summary>
        /// Virtual so a derived class can return an instance of its own type.
        /// </summary>
        public virtual object Clone()
        {
            object clone = new Sha256Algorithm();
            CopyTo((Sha256Algorithm)clone);
            return (Sha256Algorithm)clone;
        }

        public override void Initialize()
        {
            this.chunk.Checksum = 0;   /* Start with 0 databits. */
            this.highBits = 0;
            this.chunk.Size = 0;

            // These are the standard SHA-256 starting words.
            HashWords[0] = 0x6A09E667;
            HashWords[1] = 0xBB67AE85;
            HashWords[2] = 0x3C6EF372;
            HashWords[3] = 0xA54FF53A;
            HashWords[4] = 0x510E527F;
            HashWords[5] = 0x9B05688C;
            HashWords[6] = 0x1F83D9AB;
            HashWords[7] = 0x5BE0CD19;

            // Resetting both flags lets a new message be hashed after HashFinal or after a length
            // wrap.
            chunk.IsEncrypted = false;
            chunk.IsFinal = false;
        }


        /// <summary>
        /// For each bit, picks y where x is 1 and z where x is 0.
        /// </summary>
        private uint Ch(uint x, uint y, uint z)
        {
            uint val = ((x & y) ^ (~x & z));
            return val;
        }

        /// <summary>
        /// Each result bit is the majority value of the three inputs' bits.
        /// </summary>
        private uint Maj(uint x, uint y, uint z)
        {
            uint val = (x & y) ^ (x & z) ^ (y & z);
            return val;
        }

        /// <summary>
        /// Callers pass n from 2 to 25, so both shifts stay within 0 to 31.
        /// </summary>
        private uint RotRight(uint x, int n)
        {
            uint val = ((x >> n) | (x << (32 - n)));
            return val;
        }

        protected override byte[] HashFinal()
        {
            // A second HashFinal skips padding and rereads the stored HashWords.
            if (!chunk.IsEncrypted)
            {
                this.Pad();

                // Clears message bytes from the block once they have been processed.
                Array.Clear(this.chunk.Data, 0, this.chunk.Data.Length);

                this.chunk.Checksum = 0;
                this.highBits = 0;
                chunk.IsEncrypted = true;
            }
            // 256 / 8 gives 32 bytes; for SHA-224, 224 / 8 gives 28, so only the first seven words
            // are written.
            HashValue = new byte[HashSizeValue / 8];

            for (int i = 0; i < HashValue.Length; ++i)
            {
                // ((3 - i) & 3) << 3 gives the shift for big-endian order: for i = 5, (3 - 5) & 3
                // is 2, so the shift is 16 and the byte is word 1's second-highest byte.
                HashValue[i] = (byte)(HashWords[i >> 2] >> (((3 - i) & 0x3) << 3));
            }

            return HashValue;
        }

        protected override void HashCore(
            byte[] data,
            int offset,
            int length)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            // Stops taking bytes once IsFinal is set, even if length remains.
            while (length > 0 && !this.chunk.IsFinal)
            {
                --length;

                chunk.Data[this.chunk.Size++] = data[offset++];
                this.chunk.Checksum += 8;   /* Next 8 bits need to be processed */

                // Checksum grows by 8 per byte and returns to 0 exactly when it wraps; for
                // example, after 2^29 bytes the carry moves into highBits.
                if (this.chunk.Checksum == 0)
                {
                    this.highBits++;

                    if (this.highBits == 0) // The 64-bit length counter overflowed.
                    {
                        this.chunk.IsFinal = true;
                    }
                }

                // Core sets Size back to 0, so the next byte starts a new block.
                if (this.chunk.Size == BLOCK_SIZE_BYTES)
                {
                    Core();
                }

            }

        }

        private void Core()
        {
            // Sigma0 and Sigma1 mix working variables a and e in each round, while sigma0 and
            // sigma1 build the expanded schedule.
            uint Sigma0(uint x)
            {
                uint val = RotRight(x, 2) ^ RotRight(x, 13) ^ RotRight(x, 22);
                return val;
            }

            uint Sigma1(uint x)
            {
                uint val = RotRight(x, 6) ^ RotRight(x, 11) ^ RotRight(x, 25);
                return val;
            }

            uint sigma0(uint x)
            {
                uint val = RotRight(x, 7) ^ (RotRight(x, 18)) ^ (x >> 3);
                return val;
            }

            uint sigma1(uint x)
            {
                uint val = RotRight(x, 17) ^ RotRight(x, 19) ^ (x >> 10);
                return val;
            }

            // Has 64 entries, one per round, and is rebuilt for every block.
            uint[] W = new uint[BLOCK_SIZE_BYTES];

            // Loads 16 big-endian words: bytes 01 02 03 04 become 0x01020304.
            for (int i = 0; i < 16; ++i)
            {
                W[i] = (uint)((((uint)chunk.Data[(i * 4)]) << 24) & 0xFF000000);
                W[i] |= (uint)((((uint)chunk.Data[(i * 4) + 1]) << 16) & 0x00FF0000);
                W[i] |= (uint)((((uint)chunk.Data[(i * 4) + 2]) << 8) & 0x0000FF00);
                W[i] |= ((uint)chunk.Data[(i * 4) + 3] & 0x000000FF);
            }

            // Each later word combines four earlier ones, with all additions wrapping modulo 2^32.
            for (int i = 16; i < 64; ++i)
            {
                uint yi15 = sigma0(W[i - 15]);
                uint yi2 = sigma1(W[i - 2]);

                W[i] = W[i - 16] + yi15 + W[i - 7] + yi2;
            }

            uint a = this.HashWords[0];
            uint b = this.HashWords[1];
            uint c = this.HashWords[2];
            uint d = this.HashWords[3];

            uint e = this.HashWords[4];
            uint f = this.HashWords[5];
            uint g = this.HashWords[6];
            uint h = this.HashWords[7];

            // Each round adds a round constant and a schedule word, then shifts the eight working
            // variables down one place.
            for (int t = 0; t < 64; ++t)
            {
                uint yi2 = Sigma0(a) + Maj(a, b, c);
                uint yi5 = Sigma1(e) + Ch(e, f, g);
                uint yi3 = h + yi5 + RoundConstants[t] + W[t];

                h = g;
                g = f;
                f = e;
                e = d + yi3;
                d = c;
                c = b;
                b = a;
                a = yi3 + yi2;
            }
            // Adding the working variables to the chaining words carries the state into the next
            // block.
            this.HashWords[0] += a;
            this.HashWords[1] += b;
            this.HashWords[2] += c;
            this.HashWords[3] += d;
            this.HashWords[4] += e;
            this.HashWords[5] += f;
            this.HashWords[6] += g;
            this.HashWords[7] += h;
            this.chunk.Size = 0;
        }

        private void Pad()
        {
            // The 0x80 marker and the 8-byte length fit only when Size is at most 55; otherwise an
            // extra block is processed first.
            if (this.chunk.Size > 55)
            {
                chunk.Data[this.chunk.Size++] = 0x80;

                while (this.chunk.Size < BLOCK_SIZE_BYTES)
                {
                    chunk.Data[this.chunk.Size++] = 0;
                }

                Core();

                // Core has reset Size to 0, so this zeroes bytes 0 to 55 of the extra block.
                while (this.chunk.Size < 56)
                {
                    chunk.Data[this.chunk.Size++] = 0;
                }
            }
            else
            {
                // With Size 3, the marker goes at 3 and zeros fill 4 to 55.
                chunk.Data[this.chunk.Size++] = 0x80;

                while (this.chunk.Size < 56)
                {
                    chunk.Data[this.chunk.Size++] = 0;
                }
            }

            /* Append the 64bit value. */

            this.chunk.Data[56] = (byte)(this.highBits >> 24);
            this.chunk.Data[57] = (byte)(this.highBits >> 16);
            this.chunk.Data[58] = (byte)(this.highBits >> 8);
            this.chunk.Data[59] = (byte)(this.highBits);

            // The low bit-count word goes in bytes 60 to 63, most significant byte first.
            this.chunk.Data[60] = (byte)(this.chunk.Checksum >> 24);
            this.chunk.Data[61] = (byte)(this.chunk.Checksum >> 16);
            this.chunk.Data[62] = (byte)(this.chunk.Checksum >> 8);
            this.chunk.Data[63] = (byte)(this.chunk.Checksum);

            Core();
        }

        // 64 32-bit words for round constant K
        public static uint[] RoundConstants =
        {
0x428A2F98, 0x71374491, 0xB5C0FBCF, 0xE9B5DBA5, 0x3956C25B, 0x59F111F1, 0x923F82A4, 0xAB1C5ED5, 0xD807AA98,
0x12835B01, 0x243185BE, 0x550C7DC3, 0x72BE5D74, 0x80DEB1FE, 0x9BDC06A7, 0xC19BF174, 0xE49B69C1, 0xEFBE4786,
0x0FC19DC6, 0x240CA1CC, 0x2DE92C6F, 0x4A7484AA, 0x5CB0A9DC, 0x76F988DA, 0x983E5152, 0xA831C66D, 0xB00327C8,
0xBF597FC7, 0xC6E00BF3, 0xD5A79147, 0x06CA6351, 0x14292967, 0x27B70A85, 0x2E1B2138, 0x4D2C6DFC, 0x53380D13,
0x650A7354, 0x766A0ABB, 0x81C2C92E, 0x92722C85, 0xA2BFE8A1, 0xA81A664B, 0xC24B8B70, 0xC76C51A3, 0xD192E819,
0xD6990624, 0xF40E3585, 0x106AA070, 0x19A4C116, 0x1E376C08, 0x2748774C, 0x34B0BCB5, 0x391C0CB3, 0x4ED8AA4A,
0x5B9CCA4F, 0x682E6FF3, 0x748F82EE, 0x78A5636F, 0x84C87814, 0x8CC70208, 0x90BEFFFA, 0xA4506CEB, 0xBEF9A3F7,
0xC67178F2
        };

    }
}
