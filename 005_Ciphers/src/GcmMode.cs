/*
 * Implements Galois/Counter Mode over the block encryption in Asn1Codec.AesCore, with all progress
 * held in a caller-owned GcmState. Reset builds 4-bit multiplication tables from the hash subkey.
 * Bytes passed to AbsorbAad then form the counter start, and the first EncryptUpdate call derives
 * the initial counter; that call and later ones hash header data. ProcessPayload encrypts or
 * decrypts with the counter keystream while hashing the ciphertext, and ComputeTag folds in the
 * bit lengths and emits the tag. Each step checks Phase and throws CryptographicException when
 * called in the wrong phase, and ProcessPayload needs a prior EncryptUpdate call, even with null.
 */
using System;


namespace Ciphers
{
    sealed class GcmMode : TransformHost
    {
        public GcmMode() { }

        /// <summary>
        /// Phase holds these same numbers as literals: 0 while counter-start bytes are collected, 1
        /// while header bytes are hashed, 2 while payload is processed.
        /// </summary>
        public const int ModeIdle = 0;
        public const int ModeActive = 1;
        public const int ModeFinished = 2;

        /// <summary>
        /// Indexed by the four bits shifted out of lo in MultiplyH; the chosen entry is XORed into
        /// the top 16 bits of hi to reduce the product.
        /// </summary>
        private static ulong[] ReductionTable = {
            0x0000000000000000, 0x0000000000001c20, 0x0000000000003840, 0x0000000000002460,
            0x0000000000007080, 0x0000000000006ca0, 0x00000000000048c0, 0x00000000000054e0,
            0x000000000000e100, 0x000000000000fd20, 0x000000000000d940, 0x000000000000c560,
            0x0000000000009180, 0x0000000000008da0, 0x000000000000a9c0, 0x000000000000b5e0
        };

        /// <summary>
        /// KeySchedule and Rounds must already be set, since BuildTables encrypts with them. With
        /// CounterLimit at -1, IncrementCounter never reaches its zero check, so there is no block
        /// limit unless the caller sets a positive count.
        /// </summary>
        internal static void Reset(GcmState b)
        {
            b.Ghash = new byte[16];
            b.Counter = new byte[16];
            b.InitialCounter = new byte[16];
            b.Block = new byte[16];
            b.BlockOffset = 0;
            b.Phase = 0;
            b.Has96BitIv = true;
            b.HeaderBits = 0;
            b.PayloadBits = 0;
            b.LowTable = new UInt64[16];
            b.HighTable = new UInt64[16];
            b.PendingData = null;
            b.CounterLimit = -1;

            BuildTables(b);
        }

        private static void BuildTables(GcmState b)
        {
            byte[] f = new byte[16];
            // Encrypting a zero block gives the hash subkey H, split below into hi (first 8 bytes)
            // and lo (last 8 bytes).
            Asn1Codec.AesCore.EncryptBlock(f, b.KeySchedule, b.Rounds);

            UInt64 hi = 0;
            UInt64 lo = 0;

            // ReadUInt32 returns UInt64, so the shift by 32 keeps the upper word; with a 32-bit
            // result it would be lost.
            hi = ReadUInt32(f, 0) << 32 | ReadUInt32(f, 4);
            lo = ReadUInt32(f, 8) << 32 | ReadUInt32(f, 12);
            // Entry 8 holds H; entries 4, 2 and 1 are each the previous one shifted right one bit,
            // with the conditional reduction constant applied when a 1 bit falls off the end of
            // lo.
            b.LowTable[8] = lo;
            b.HighTable[8] = hi;
            for (int i = 4; i > 0; i >>= 1)
            {
                UInt64 t = (lo & 1) * 0xE1000000;
                lo = hi << 63 | lo >> 1;
                hi = hi >> 1 ^ t << 32;
                
                b.LowTable[i] = lo;
                b.HighTable[i] = hi;
            }

            // The remaining entries are XOR combinations, entry i + j = entry i ^ entry j, for
            // example 5 = 4 ^ 1 and 13 = 8 ^ 5. Entry 0 stays zero from the fresh array, so each
            // entry k is H times the nibble k.
            for (int i = 2; i <= 8; i *= 2)
            {
                lo = b.LowTable[i];
                hi = b.HighTable[i];

                for (int j = 0; j < i; j++)
                {
                    b.LowTable[i + j] = lo ^ b.LowTable[j];
                    b.HighTable[i + j] = hi ^ b.HighTable[j];
                }
            }
        }

        /// <summary>
        /// Phase 0 input whose bytes become the starting counter: a total of exactly 12 bytes is
        /// copied directly by EncryptUpdate, and any other count is hashed into the counter. It can
        /// be called repeatedly, and a partial block waits in Block between calls.
        /// </summary>
        public static void AbsorbAad(GcmState b, byte[] vex)
        {
            if (b.Phase != 0)
                throw new System.Security.Cryptography.CryptographicException("Invalid call.");
            if (b.BlockOffset >= 16 || b.BlockOffset < 0)
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            
            if (vex == null)
                vex = new byte[0];
            // Once the running total passes 12 bytes the direct-copy path is ruled out for good;
            // for example, 8 bytes and then 8 more clears the flag on the second call.
            if (vex.Length + b.BlockOffset > 12)
                b.Has96BitIv = false;
            
            int i = 0, p = 0;

            // Whole 16-byte blocks are hashed straight from the input only when no partial block
            // is pending; p then starts after them. HeaderBits here counts counter-start bits for
            // the length block.
            if (b.BlockOffset == 0)
            {
                for (i = 0; i < (vex.Length & (~0xf)); i += 16)
                {
                    for (int j = 0; j < 16; j++)
                        b.Ghash[j] ^= vex[i + j];
                    MultiplyH(b, b.Ghash);
                    b.HeaderBits += 128;
                }
                p += i;
            }

            for (; i < vex.Length; i++)
            {
                b.Block[b.BlockOffset] = vex[p];
                p++;
                b.BlockOffset++;

                if (b.BlockOffset == 16)
                {
                    for (int j = 0; j < 16; j++)
                        b.Ghash[j] ^= b.Block[j];
                    MultiplyH(b, b.Ghash);
                    b.BlockOffset = 0;
                    b.HeaderBits += 128;
                }
            }
        }

        /// <summary>
        /// The first call finishes deriving the counter and moves to phase 1; that call and every
        /// later one hash vex as header data, which is not encrypted. Passing null derives the
        /// counter without header data.
        /// </summary>
        public static void EncryptUpdate(GcmState b, byte[] vex)
        {
            if (!(b.BlockOffset <= 16 && b.BlockOffset >= 0))
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");

            if (b.Phase == 0)
            {
                // A 12-byte start becomes Block[0..11] followed by 00 00 00 01.
                if (b.Has96BitIv && b.BlockOffset == 12)
                {
                    Array.Copy(b.Block, 0, b.Counter, 0, 12);
                    b.Counter[12] = 0x00;
                    b.Counter[13] = 0x00;
                    b.Counter[14] = 0x00;
                    b.Counter[15] = 0x01;
                }
                else
                {
                    // For any other length, the pending partial block is hashed, then a block of
                    // eight zero bytes plus the 64-bit bit count, and the hash becomes the
                    // counter. For 20 bytes in one call: 16 are hashed earlier (128 bits), 4 are
                    // hashed here, and the count is 160.
                    for (int i = 0; i < b.BlockOffset; i++)
                        b.Ghash[i] ^= b.Block[i];

                    if (b.BlockOffset != 0)
                    {
                        b.HeaderBits += b.BlockOffset * 8;
                        MultiplyH(b, b.Ghash);
                    }
                    for (int i = 0; i < 8; i++)
                        b.Block[i] = 0;
                    WriteUInt32((uint)(b.HeaderBits >> 32), b.Block, 8);
                    WriteUInt32((uint)(b.HeaderBits), b.Block, 12);
                    for (int i = 0; i < 16; i++)
                        b.Ghash[i] ^= b.Block[i];
                    MultiplyH(b, b.Ghash);

                    Array.Copy(b.Ghash, 0, b.Counter, 0, 16);
                    // Ghash is cleared so the header hash starts from zero.
                    b.Ghash = new byte[16];
                }

                // InitialCounter keeps the derived start for ComputeTag, and HeaderBits is reused
                // to count header bits.
                Array.Copy(b.Counter, 0, b.InitialCounter, 0, 16);
                b.Block = new byte[16];
                b.BlockOffset = 0;
                b.HeaderBits = 0;
                b.Phase = 1;
            }

            // Calls made after ProcessPayload has moved to phase 2 fail here.
            if (!(b.Phase == 1 && b.BlockOffset < 16))
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");

            if (vex == null)
                vex = new byte[0];
            int i2 = 0, p = 0;

            if (b.BlockOffset == 0)
            {
                for (i2 = 0; i2 < (vex.Length & (~0xf)); i2 += 16)
                {
                    for (int j = 0; j < 16; j++)
                        b.Ghash[j] ^= vex[i2 + j];

                    MultiplyH(b, b.Ghash);
                    b.HeaderBits += 128;
                }
                p += i2;
            }
            
            for (; i2 < vex.Length; i2++)
            {
                // Header bytes are XORed directly into Ghash. ProcessPayload closes a trailing
                // partial block by multiplying without adding bytes, so the untouched tail acts as
                // zero padding.
                b.Ghash[b.BlockOffset] ^= vex[p];
                p++;
                b.BlockOffset++;

                if (b.BlockOffset == 16)
                {
                    MultiplyH(b, b.Ghash);
                    b.BlockOffset = 0;
                    b.HeaderBits += 128;
                }
            }
        }

        /// <summary>
        /// g holds plaintext and i ciphertext in both directions: with m true g is encrypted into
        /// i, and with m false i is decrypted into g. The length comes from g, so i must be at
        /// least as long; both branches hash the ciphertext.
        /// </summary>
        public static void ProcessPayload(GcmState b, byte[] g, byte[] i, bool m)
        {
            if (!(b.BlockOffset <= 16 && b.BlockOffset >= 0))
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            if (b.Phase == 1)
            {
                // The first call closes the header hash and advances the counter once, so the
                // first keystream block is the encryption of InitialCounter + 1. From here Block
                // holds keystream and BlockOffset indexes its next unused byte.
                if (b.BlockOffset != 0)
                {
                    b.HeaderBits += b.BlockOffset * 8;
                    MultiplyH(b, b.Ghash);
                }
                IncrementCounter(b);
                Array.Copy(b.Counter, 0, b.Block, 0, 16);
                Asn1Codec.AesCore.EncryptBlock(b.Block, b.KeySchedule, b.Rounds);
                b.BlockOffset = 0;
                b.Phase = 2;
            }

            if (b.Phase != 2)
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");

            if (g == null)
                g = new byte[0];
            int j = 0;

            // The fast path runs only when block-aligned: each 16 bytes are XORed with keystream
            // and hashed, and the next keystream block is made at once, leaving BlockOffset at 0.
            if (b.BlockOffset == 0)
            {
                if (m)
                {
                    for (j = 0; j < (g.Length & (~0xf)); j += 16)
                    {
                        for (int p = 0; p < 16; p++)
                        {
                            i[j + p] = (byte)(g[j + p] ^ b.Block[p]);
                            b.Ghash[p] ^= i[j + p];
                        }

                        b.PayloadBits += 128;
                        MultiplyH(b, b.Ghash);
                        IncrementCounter(b);
                        Array.Copy(b.Counter, 0, b.Block, 0, 16);
                        Asn1Codec.AesCore.EncryptBlock(b.Block, b.KeySchedule, b.Rounds);
                    }
                }
                else
                {
                    for (j = 0; j < (g.Length & (~0xf)); j += 16)
                    {
                        for (int p = 0; p < 16; p++)
                        {
                            b.Ghash[p] ^= i[j + p];
                            g[j + p] = (byte)(i[j + p] ^ b.Block[p]);
                        }

                        b.PayloadBits += 128;
                        MultiplyH(b, b.Ghash);
                        IncrementCounter(b);
                        Array.Copy(b.Counter, 0, b.Block, 0, 16);
                        Asn1Codec.AesCore.EncryptBlock(b.Block, b.KeySchedule, b.Rounds);
                    }
                }
            }

            for (; j < g.Length; j++)
            {
                // In the byte path a used-up block is hashed and replaced only when another byte
                // arrives, so a call can end with offset 16. The range checks allow that, and
                // ComputeTag hashes it; 20 bytes at offset 0 end at offset 4.
                if (b.BlockOffset == 16)
                {
                    b.PayloadBits += 128;
                    MultiplyH(b, b.Ghash);
                    IncrementCounter(b);
                    Array.Copy(b.Counter, 0, b.Block, 0, 16);
                    Asn1Codec.AesCore.EncryptBlock(b.Block, b.KeySchedule, b.Rounds);
                    b.BlockOffset = 0;
                }

                byte p2;
                if (m)
                {
                    i[j] = (byte)(g[j] ^ b.Block[b.BlockOffset]);
                    p2 = i[j];
                }
                else
                {
                    p2 = i[j];
                    g[j] = (byte)(i[j] ^ b.Block[b.BlockOffset]);
                }
                b.Ghash[b.BlockOffset++] ^= p2;
            }
        }

        /// <summary>
        /// A pending payload block (offset 1 to 16) is multiplied in with its bit count, then the
        /// block of 64-bit header and payload bit counts. The tag is the encrypted InitialCounter
        /// XOR Ghash, written to at most the first g.Length bytes, so a shorter g gets a truncated
        /// tag.
        /// </summary>
        public static void ComputeTag(GcmState b, byte[] g)
        {
            if (!(b.BlockOffset <= 16 && b.BlockOffset >= 0))
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
            if (b.Phase != 2)
                throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");

            if (b.BlockOffset != 0)
            {
                b.PayloadBits += b.BlockOffset * 8;
                MultiplyH(b, b.Ghash);
            }
            
            WriteUInt32((uint)(b.HeaderBits >> 32), b.Block, 0);
            WriteUInt32((uint)(b.HeaderBits), b.Block, 4);
            WriteUInt32((uint)(b.PayloadBits >> 32), b.Block, 8);
            WriteUInt32((uint)(b.PayloadBits), b.Block, 12);
            for (int i = 0; i < 16; i++)
                b.Ghash[i] ^= b.Block[i];
            MultiplyH(b, b.Ghash);
            Array.Copy(b.InitialCounter, 0, b.Block, 0, 16);
            Asn1Codec.AesCore.EncryptBlock(b.Block, b.KeySchedule, b.Rounds);

            for (int i = 0; i < 16 && i < g.Length; i++)
                g[i] = (byte)(b.Block[i] ^ b.Ghash[i]);

            // Phase goes back to 0, so a second ComputeTag or any further ProcessPayload call
            // throws.
            b.Phase = 0;
        }

        /// <summary>
        /// Reads four bytes big-endian and widens them to UInt64 for the shifts in BuildTables.
        /// </summary>
        private static UInt64 ReadUInt32(byte[] b, int g)
        {
            return (UInt64)((UInt32)b[g] << 24 & 0xff000000 |
                           (UInt32)b[g + 1] << 16 & 0x00ff0000 |
                           (UInt32)b[g + 2] << 8 & 0x0000ff00 |
                           (UInt32)b[g + 3] & 0x000000ff) & 0xFFFFFFFF;
        }

        private static void WriteUInt32(uint b, byte[] g, int i)
        {
            g[i] = (byte)(b >> 24);
            g[i + 1] = (byte)(b >> 16);
            g[i + 2] = (byte)(b >> 8);
            g[i + 3] = (byte)(b);
        }

        /// <summary>
        /// Multiplies g by H in place: nibbles are taken from byte 15 down to byte 0, low before
        /// high in each byte. Each step shifts the 128-bit accumulator right four bits, folds the
        /// shifted-out bits back through ReductionTable and XORs in the table entry for the nibble.
        /// The result is written back big-endian.
        /// </summary>
        private static void MultiplyH(GcmState b, byte[] g)
        {
            byte i = (byte)(g[15] & 0x0f);
            UInt64 lo = b.LowTable[i];
            UInt64 hi = b.HighTable[i];

            UInt32 rem;
            for (int j = 15; j >= 0; j--)
            {
                i = (byte)(g[j] & 0x0f);
                byte m = (byte)((g[j] & 0xff) >> 4);

                if (j != 15)
                {
                    rem = (UInt32)(lo & 0x0f);
                    lo = hi << 60 | lo >> 4;
                    hi >>= 4;
                    hi ^= ReductionTable[rem] << 48;
                    lo ^= b.LowTable[i];
                    hi ^= b.HighTable[i];
                }

                rem = (UInt32)(lo & 0x0f);
                lo = hi << 60 | lo >> 4;
                hi >>= 4;
                hi ^= ReductionTable[rem] << 48;
                lo ^= b.LowTable[m];
                hi ^= b.HighTable[m];
            }

            WriteUInt32((uint)(hi >> 32), g, 0);
            WriteUInt32((uint)(hi), g, 4);
            WriteUInt32((uint)(lo >> 32), g, 8);
            WriteUInt32((uint)(lo), g, 12);
        }

        /// <summary>
        /// Only the last four bytes count, as a big-endian 32-bit value: ... 00 00 00 FF becomes
        /// ... 00 00 01 00, and FF FF FF FF wraps to zero with bytes 0 to 11 unchanged. A positive
        /// CounterLimit caps the number of calls; at 0 it throws before the counter changes.
        /// </summary>
        private static void IncrementCounter(GcmState b)
        {
            if (b.CounterLimit == 0)
                throw new System.Security.Cryptography.CryptographicException("Too many blocks.");
            b.CounterLimit--;

            for (int i = 15; i >= 12; i--)
            {
                if (((++b.Counter[i]) & 0xff) != 0)
                    break;
            }
        }
    }
}
