/*
 * Implements the GCM steps over a shared GcmState: a 16-entry table for the hash multiply, the
 * counter-mode keystream and tag assembly. Callers go Reset, UpdateAad with the IV bytes,
 * AbsorbCiphertext with the associated data, CryptKeystream with the text, then FinishTag. state.d
 * tracks the phase: the first AbsorbCiphertext call moves it from 0 to 1, CryptKeystream from 1 to
 * 2, and FinishTag back to 0. A call in the wrong phase throws CryptographicException. J counts
 * bytes in the current partial block, while D and P count hashed bits for the final length block.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class GcmCore : AesGcm
    {
        /// <summary>
        /// Indexed by the four bits shifted out of low at each MultiplyH step; the entry, shifted
        /// left 48, is folded into high.
        /// </summary>
        private static ulong[] reductionTable = new ulong[]
        {
            0UL,
            7200UL,
            14400UL,
            9312UL,
            28800UL,
            27808UL,
            18624UL,
            21728UL,
            57600UL,
            64800UL,
            55616UL,
            50528UL,
            37248UL,
            36256UL,
            43456UL,
            46560UL
        };
        /// <summary>
        /// Clears everything for a new message except state.e and state.bie, then rebuilds the
        /// multiplication tables.
        /// </summary>
        internal static void Reset(GcmState state)
        {
            state.G = new byte[16];
            state.s = new byte[16];
            state.j = new byte[16];
            state.c = new byte[16];
            state.J = 0u;
            state.d = 0;
            state.L = true;
            state.D = 0UL;
            state.P = 0UL;
            state.R = new ulong[16];
            state.H = new ulong[16];
            state.bid = null;
            state.W = -1;
            GcmCore.InitHashTable(state);
        }
        private static void InitHashTable(GcmState state)
        {
            // Runs AesCipher.u on a zero block and splits the 16 result bytes into two big-endian
            // 64-bit halves, stored at index 8 of H (high) and R (low).
            byte[] array = new byte[16];
            AesCipher.u(array, state.e, state.bie);
            ulong num = GcmCore.ReadUInt32(array, 0);
            ulong num2 = GcmCore.ReadUInt32(array, 4);
            ulong high = num << 32 | num2;
            num = GcmCore.ReadUInt32(array, 8);
            num2 = GcmCore.ReadUInt32(array, 12);
            ulong low = num << 32 | num2;
            state.R[8] = low;
            state.H[8] = high;
            int j = 4;
            // Each pass shifts the 128-bit pair right one bit, folds the dropped bit back in
            // through a constant, and stores the pair at index 4, then 2, then 1.
            while(j > 0)
            {
                ulong carry = (low & 1UL) * 3774873600UL;
                low = (high << 63 | low >> 1);
                high = (high >> 1 ^ carry << 32);
                state.R[j] = low;
                state.H[j] = high;
                j >>= 1;
            }
            // Fills the other entries by XOR, so entry n combines the entries for n's set bits:
            // R[3] = R[2]^R[1] and R[13] = R[8]^R[5]. Index 0 stays zero from Reset.
            for(j = 2; j <= 8; j *= 2)
            {
                low = state.R[j];
                high = state.H[j];
                for(int i = 0; i < j; i++)
                {
                    state.R[j + i] = (low ^ state.R[i]);
                    state.H[j + i] = (high ^ state.H[i]);
                }
            }
        }
        public static void UpdateAad(GcmState state, byte[] data)
        {
            // Accepts data only in phase 0. Whole 16-byte blocks fold straight from data while
            // nothing is buffered; remaining bytes are buffered in c, and each filled c is folded
            // and multiplied. D counts the hashed bits.
            bool flag = state.d != 0;
            if (flag)
            {
                throw new CryptographicException("Invalid call.");
            }
            flag = (state.J < 0u || state.J >= 16u);
            if (flag)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            flag = (data == null);
            if (flag)
            {
                data = new byte[0];
            }
            // L stays true only while the total fed is at most 12 bytes. A 12-byte IV leaves J =
            // 12 with L true; a 20-byte IV folds one block (D = 128), buffers 4 bytes and clears
            // L.
            flag = ((long)data.Length + (long)((ulong)state.J) > 12L);
            if (flag)
            {
                state.L = false;
            }
            int i = 0;
            int num = 0;
            flag = (state.J == 0u);
            if (flag)
            {
                for (i = 0; i < (data.Length & -16); i += 16)
                {
                    for(int j=0;j<16;j++)
                    {
                        state.G[j] ^= data[i + j];
                    }
                    GcmCore.MultiplyH(state, state.G);
                    state.D += 128UL;
                }
                num += i;
            }
            for (i = num; i < data.Length; i++)
            {
                state.c[(int)state.J] = data[i];
                state.J += 1u;
                flag = (state.J == 16u);
                if (flag)
                {
                    for(int k = 0; k < 16; k++)
                    {
                        state.G[k] ^= state.c[k];
                    }
                    GcmCore.MultiplyH(state, state.G);
                    state.J = 0u;
                    state.D += 128UL;
                }
            }
        }
        /// <summary>
        /// On the first call in phase 0, turns the bytes gathered by UpdateAad into the counter
        /// block s, saves a copy in j for FinishTag, clears the counters and moves to phase 1. It
        /// then hashes data into G.
        /// </summary>
        public static void AbsorbCiphertext(GcmState state, byte[] data)
        {
            bool flag = state.J > 16u || state.J < 0u;
            if (flag)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            flag = (state.d == 0);
            if (flag)
            {
                // Exactly 12 gathered bytes become the counter directly: those bytes followed by
                // 00 00 00 01.
                flag = (state.L && state.J == 12u);
                if (flag)
                {
                    SystemHelper.CopyArray(state.c, 0, state.s, 0, 12);
                    state.s[12] = 0;
                    state.s[13] = 0;
                    state.s[14] = 0;
                    state.s[15] = 1;
                }
                else
                {
                    // Any other length is hashed: leftover bytes are folded, then a block of eight
                    // zero bytes and D as a 64-bit big-endian bit count. A 20-byte IV ends with D
                    // = 160.
                    for(int i = 0; i < state.J; i++)
                    {
                        state.G[i] ^= state.c[i];
                    }
                    flag = (state.J != 0u);
                    if (flag)
                    {
                        state.D = state.D + (ulong)(state.J * 8u);
                        GcmCore.MultiplyH(state, state.G);
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        state.c[i] = 0;
                    }
                    GcmCore.WriteUInt32((uint)(state.D >> 32), state.c, 8);
                    GcmCore.WriteUInt32((uint)state.D, state.c, 12);
                    for(int i = 0; i < 16; i++)
                    {
                        state.G[i] ^= state.c[i];
                    }
                    GcmCore.MultiplyH(state, state.G);
                    SystemHelper.CopyArray(state.G, 0, state.s, 0, 16);
                    // G is cleared so the next hash starts fresh. The direct branch needs no
                    // clearing, since nothing was folded while L held.
                    state.G = new byte[16];
                }
                SystemHelper.CopyArray(state.s, 0, state.j, 0, 16);
                state.c = new byte[16];
                state.J = 0u;
                state.D = 0UL;
                state.d = 1;
            }
            flag = (state.d != 1 || state.J >= 16u);
            if (flag)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            flag = (data == null);
            if (flag)
            {
                data = new byte[0];
            }
            int offset = 0;
            int num = 0;
            flag = (state.J == 0u);
            if (flag)
            {
                for (offset = 0; offset < (data.Length & -16); offset += 16)
                {
                    for(int j=0;j<16;j++)
                    {
                        state.G[j] ^= data[offset + j];
                    }
                    GcmCore.MultiplyH(state, state.G);
                    state.D = state.D + 128UL;
                }
                num += offset;
            }
            for (offset = num; offset < data.Length; offset++)
            {
                // Unlike UpdateAad, partial bytes XOR straight into G at position J, and the block
                // is multiplied once J reaches 16.
                state.G[(int)state.J] ^= data[offset];
                state.J += 1u;
                flag = (state.J == 16u);
                if (flag)
                {
                    GcmCore.MultiplyH(state, state.G);
                    state.J = 0u;
                    state.D = state.D + 128UL;
                }
            }
        }
        public static void CryptKeystream(GcmState state, byte[] plain, byte[] cipher, bool encrypt)
        {
            bool flag = state.J > 16u || state.J < 0u;
            if (flag)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            // Coming from phase 1, this closes a partial associated-data block by adding J * 8
            // bits to D. It advances the counter once, so the first keystream block comes after
            // the saved j, then refills c and moves to phase 2.
            flag = (state.d == 1);
            if (flag)
            {
                flag = (state.J != 0u);
                if (flag)
                {
                    state.D = state.D + (ulong)(state.J * 8u);
                    GcmCore.MultiplyH(state, state.G);
                }
                GcmCore.IncrementCounter(state);
                SystemHelper.CopyArray(state.s, 0, state.c, 0, 16);
                AesCipher.u(state.c, state.e, state.bie);
                state.J = 0u;
                state.d = 2;
            }
            flag = (state.d != 2);
            if (flag)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            flag = (plain == null);
            if (flag)
            {
                plain = new byte[0];
            }
            int j = 0;
            flag = (state.J == 0u);
            // With no partial block pending, whole blocks go 16 bytes at a time, and the next
            // keystream block is computed right away.
            if (flag)
            {
                flag = encrypt;
                if (flag)
                {
                    for (j = 0; j < (plain.Length & -16); j += 16)
                    {
                        for(int k=0;k<16;k++)
                        {
                            cipher[j + k] = (byte)(plain[j + k] ^ state.c[k]);
                            state.G[k] ^= cipher[j + k];
                        }
                        state.P += 128UL;
                        GcmCore.MultiplyH(state, state.G);
                        GcmCore.IncrementCounter(state);
                        SystemHelper.CopyArray(state.s, 0, state.c, 0, 16);
                        AesCipher.u(state.c, state.e, state.bie);
                    }
                }
                else
                {
                    for (j = 0; j < (plain.Length & -16); j += 16)
                    {
                        for(int k=0;k<16;k++)
                        {
                            state.G[k] ^= cipher[j + k];
                            plain[j + k] = (byte)(cipher[j + k] ^ state.c[k]);
                        }
                        state.P += 128UL;
                        GcmCore.MultiplyH(state, state.G);
                        GcmCore.IncrementCounter(state);
                        SystemHelper.CopyArray(state.s, 0, state.c, 0, 16);
                        AesCipher.u(state.c, state.e, state.bie);
                    }
                }
            }
            // In the byte path, a used-up keystream block is hashed and replaced only when another
            // byte arrives, so text ending on a block edge leaves J = 16 for FinishTag. A 40-byte
            // message takes two fast blocks plus 8 bytes here, leaving J = 8.
            for (; j < plain.Length; j++)
            {
                flag = (state.J == 16u);
                if (flag)
                {
                    state.P += 128UL;
                    GcmCore.MultiplyH(state, state.G);
                    GcmCore.IncrementCounter(state);
                    SystemHelper.CopyArray(state.s, 0, state.c, 0, 16);
                    AesCipher.u(state.c, state.e, state.bie);
                    state.J = 0u;
                }
                byte b;
                flag = encrypt;
                if (flag)
                {
                    cipher[j] = (byte)(plain[j] ^ state.c[(int)state.J]);
                    b = cipher[j];
                }
                else
                {
                    b = cipher[j];
                    plain[j] = (byte)(cipher[j] ^ state.c[(int)state.J]);
                }
                // The hash always takes the ciphertext byte, in both directions.
                state.G[(int)state.J] ^= b;
                state.J = state.J + 1u;
            }
        }
        public static void FinishTag(GcmState state, byte[] tag)
        {
            // Requires phase 2, which needs at least one CryptKeystream call, even with empty
            // text. The pending block adds J * 8 bits to P, so a 40-byte message gives 256 + 64 =
            // 320. Then D and P are hashed as two 64-bit big-endian counts.
            bool flag = state.J > 16u || state.J < 0u;
            if (flag)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            flag = (state.d != 2);
            if (flag)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            flag = (state.J != 0u);
            if (flag)
            {
                state.P = state.P + (ulong)(state.J * 8u);
                GcmCore.MultiplyH(state, state.G);
            }
            GcmCore.WriteUInt32((uint)(state.D >> 32), state.c, 0);
            GcmCore.WriteUInt32((uint)state.D, state.c, 4);
            GcmCore.WriteUInt32((uint)(state.P >> 32), state.c, 8);
            GcmCore.WriteUInt32((uint)state.P, state.c, 12);
            for(int i=0;i<16;i++)
            {
                state.G[i] ^= state.c[i];
            }
            GcmCore.MultiplyH(state, state.G);
            // state.c is recomputed from the saved initial counter j and XORed with G; the tag
            // gets at most 16 bytes, fewer if tag is shorter, and the phase returns to 0.
            SystemHelper.CopyArray(state.j, 0, state.c, 0, 16);
            AesCipher.u(state.c, state.e, state.bie);
            int num = 0;
            while (num < 16 && num < tag.Length)
            {
                tag[num] = (byte)(state.c[num] ^ state.G[num]);
                num++;
            }
            state.d = 0;
        }
        private static ulong ReadUInt32(byte[] buffer, int offset)
        {
            // Reads big-endian: bytes 01 02 03 04 give 0x01020304. The masks do not change the
            // result.
            ulong num = (ulong)buffer[offset] << 24 & 4278190080UL | (ulong)buffer[offset + 1] << 16 & 16711680UL | (ulong)buffer[offset + 2] << 8 & 65280UL | (ulong)buffer[offset + 3] & 255UL;
            return num;
        }
        private static void WriteUInt32(uint value, byte[] buffer, int offset)
        {
            // Writes most significant byte first, so ReadUInt32 reads the value back.
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
        private static void MultiplyH(GcmState state, byte[] block)
        {
            // Replaces block with its product, read from byte 15 down to 0, low nibble before
            // high. Each step after the first shifts the 128-bit pair right four bits, folds the
            // dropped nibble back through reductionTable, and XORs in the table entries for the
            // current nibble.
            byte b = (byte)(block[15] & 15);
            ulong low = state.R[(int)b];
            ulong high = state.H[(int)b];
            for (int i = 15; i >= 0; i--)
            {
                b = (byte)(block[i] & 15);
                byte b2 = (byte)(((int)block[i] & 255) >> 4);
                // Byte 15's low nibble was loaded before the loop, so it skips the shift here.
                if (i != 15)
                {
                    uint rem = (uint)(low & 15UL);
                    low = (high << 60 | low >> 4);
                    high >>= 4;
                    high ^= GcmCore.reductionTable[rem] << 48;
                    low ^= state.R[(int)b];
                    high ^= state.H[(int)b];
                }
                uint rem2 = (uint)(low & 15UL);
                low = (high << 60 | low >> 4);
                high >>= 4;
                high ^= GcmCore.reductionTable[rem2] << 48;
                low ^= state.R[(int)b2];
                high ^= state.H[(int)b2];
            }
            GcmCore.WriteUInt32((uint)(high >> 32), block, 0);
            GcmCore.WriteUInt32((uint)high, block, 4);
            GcmCore.WriteUInt32((uint)(low >> 32), block, 8);
            GcmCore.WriteUInt32((uint)low, block, 12);
        }
        private static void IncrementCounter(GcmState state)
        {
            // Throws when W is zero; otherwise decrements W and adds one to bytes 12 to 15 of s as
            // a big-endian counter. For example, 00 00 00 FF becomes 00 00 01 00, and FF FF FF FF
            // wraps to zero without carrying into byte 11.
            bool flag = state.W == 0;
            if (flag)
            {
                throw new CryptographicException("Too many blocks.");
            }
            state.W--;
            for(int i = 15; i >= 12; i--)
            {
                flag = ((state.s[i] = (byte)(state.s[i] + 1)) & 255) != 0;
                if (flag)
                {
                    break;
                }
            }
        }
    }
}
