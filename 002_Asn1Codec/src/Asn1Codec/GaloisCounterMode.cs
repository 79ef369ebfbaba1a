/*
 * Implements GCM-style authenticated encryption over a shared HashState, with AesCore as the block
 * cipher and a 4-bit-table GHASH. The state's Offset field enforces the call order: Initialize
 * first, then ProcessAad while Offset is 0 to absorb the bytes that form the pre-counter block J0.
 * ProcessData's first call fixes J0 and moves to Offset 1 to hash additional authenticated data;
 * Transform then moves to Offset 2 and runs counter mode while hashing the ciphertext, and
 * CompleteTag finishes. Message is the running GHASH accumulator, Digest the counter block, Pad
 * the saved J0, and Block either buffered input or the current keystream block.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class GaloisCounterMode : AesGcmCipher
    {
        /// <summary>
        /// Indexed by the four bits GaloisMultiply shifts out of the accumulator; the chosen entry,
        /// moved up 48 bits, is XORed into the top of the high word to reduce the product.
        /// </summary>
        static ulong[] ReductionTable = new ulong[] { 0, 7200, 14400, 9312, 28800, 27808, 18624, 21728, 57600, 64800, 55616, 50528, 37248, 36256, 43456, 46560 };
        public const int PhaseAad = 0;
        public const int PhaseData = 1;
        public const int PhaseTag = 2;
        /// <summary>
        /// Resets every buffer and counter and rebuilds the tables. state.State and state.Index are
        /// not set here but are already used by BuildTables for encryption. IsFirstBlock starts
        /// true so that a J0 input of exactly 12 bytes can be used directly.
        /// </summary>
        internal static void Initialize(HashState state)
        {
            state.Message = new byte[16];
            state.Digest = new byte[16];
            state.Pad = new byte[16];
            state.Block = new byte[16];
            state.Counter = 0;
            state.Offset = 0;
            state.IsFirstBlock = true;
            state.BitLength = 0;
            state.TotalBits = 0;
            state.WordBuffer = new ulong[16];
            state.LongBuffer = new ulong[16];
            state.ByteBuffer = null;
            // IncrementCounter takes one from Rounds for each keystream block and throws once
            // Rounds is 0.
            state.Rounds = -1;
            BuildTables(state);
        }
        /// <summary>
        /// Builds the 16-entry table for multiplying by the hash key H, which is the AesCore
        /// encryption of a zero block. Each 128-bit entry is split, with its low 64 bits in
        /// WordBuffer and its high 64 bits in LongBuffer.
        /// </summary>
        private static void BuildTables(HashState state)
        {
            byte[] hashKey = new byte[16];
            AesCore.EncryptBlock(hashKey, state.State, state.Index);
            ulong high = ReadUInt32(hashKey, 0);
            ulong low = ReadUInt32(hashKey, 4);
            ulong reduction;
            ulong upper = (high << 32) | low;
            high = ReadUInt32(hashKey, 8);
            low = ReadUInt32(hashKey, 12);
            ulong lower = (high << 32) | low;
            // Entry 8 is H itself. The loop fills entries 4, 2 and 1 by shifting right one bit
            // each time, which in GCM's reflected bit order multiplies by x.
            state.WordBuffer[8] = lower;
            state.LongBuffer[8] = upper;
            int index = 4;
            while (index > 0)
            {
                // When the bit shifted out of the low end is 1, the reduction constant is folded
                // into the top 32 bits of the high word.
                reduction = (lower & 1) * 3774873600;
                lower = (upper << 63) | (lower >> 1);
                upper = (upper >> 1) ^ (reduction << 32);
                state.WordBuffer[index] = lower;
                state.LongBuffer[index] = upper;
                index >>= 1;
            }
            // Every other entry is the XOR of the entries for its set bits: with index doubling
            // from 2 to 8, entry index+k = entry index ^ entry k. For example, entry 13 = entry 8
            // ^ entry 5, where entry 5 was built as entry 4 ^ entry 1; entry 0 stays zero from the
            // fresh arrays.
            index = 2;
            while (index <= 8)
            {
                lower = state.WordBuffer[index];
                upper = state.LongBuffer[index];
                int k;
                for (k = 0; k < index; k++)
                {
                    state.WordBuffer[index + k] = lower ^ state.WordBuffer[k];
                    state.LongBuffer[index + k] = upper ^ state.LongBuffer[k];
                }
                index *= 2;
            }
        }
        /// <summary>
        /// Feeds the bytes that build J0. It is allowed only while Offset is 0 and may be called
        /// repeatedly; full 16-byte blocks go straight into the GHASH accumulator, and leftover
        /// bytes are buffered in Block.
        /// </summary>
        public static void ProcessAad(HashState state, byte[] data)
        {
            if (state.Offset != 0)
            {
                throw new CryptographicException("Invalid call.");
            }
            if (state.Counter < 0 || state.Counter >= 16)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            if (data == null)
            {
                data = new byte[0];
            }
            // Once more than 12 bytes have arrived in total, J0 can no longer be the input itself
            // and must be hashed.
            if (data.Length + state.Counter > 12)
            {
                state.IsFirstBlock = false;
            }
            int position = 0;
            int offset = 0;
            // The bulk path runs only when no partial block is pending. data.Length & ~15 rounds
            // down to a multiple of 16, so 40 bytes hash two blocks here and leave 8 for the loop
            // below.
            if (state.Counter == 0)
            {
                while (position < (data.Length & (~15)))
                {
                    for (int k = 0; k < 16; k++)
                    {
                        state.Message[k] ^= data[position + k];
                    }
                    GaloisMultiply(state, state.Message);
                    state.BitLength += 128;
                    position += 16;
                }
                offset += position;
            }
            for (position = offset; position < data.Length; position++)
            {
                // Leftover bytes stay in Block rather than Message because, if exactly 12 arrive,
                // ProcessData copies them unhashed into J0.
                state.Block[state.Counter] = data[offset];
                offset = offset + 1;
                state.Counter = state.Counter + 1;
                if (state.Counter == 16)
                {
                    for (int k = 0; k < 16; k++)
                    {
                        state.Message[k] ^= state.Block[k];
                    }
                    GaloisMultiply(state, state.Message);
                    state.Counter = 0;
                    state.BitLength += 128;
                }
            }
        }
        /// <summary>
        /// Hashes additional authenticated data into Message. The first call after ProcessAad
        /// finalises J0 into Digest and keeps a copy in Pad for the tag. It then clears Block,
        /// Counter and BitLength for the new phase.
        /// </summary>
        public static void ProcessData(HashState state, byte[] data)
        {
            if (state.Counter > 16 || state.Counter < 0)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            if (state.Offset == 0)
            {
                // With exactly 12 bytes, J0 is those bytes followed by a 32-bit counter of 1.
                // Otherwise the pending partial block is hashed, then a block holding the input's
                // bit length in its last 8 bytes, and the GHASH result becomes J0. For example, 20
                // input bytes give a BitLength of 128 + 4·8 = 160.
                if (state.IsFirstBlock && state.Counter == 12)
                {
                    Buffer.BlockCopy(state.Block, 0, state.Digest, 0, 12);
                    state.Digest[12] = state.Digest[13] = state.Digest[14] = 0;
                    state.Digest[15] = 1;
                }
                else
                {
                    for (int k = 0; k < state.Counter; k++)
                    {
                        state.Message[k] ^= state.Block[k];
                    }
                    if (state.Counter != 0)
                    {
                        state.BitLength += state.Counter * 8;
                        GaloisMultiply(state, state.Message);
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        state.Block[k] = 0;
                    }
                    WriteUInt32((uint)(state.BitLength >> 32), state.Block, 8);
                    WriteUInt32((uint)(state.BitLength), state.Block, 12);
                    for (int k = 0; k < 16; k++)
                    {
                        state.Message[k] ^= state.Block[k];
                    }
                    GaloisMultiply(state, state.Message);
                    Buffer.BlockCopy(state.Message, 0, state.Digest, 0, 16);
                    state.Message = new byte[16];
                }
                Buffer.BlockCopy(state.Digest, 0, state.Pad, 0, 16);
                state.Block = new byte[16];
                state.Counter = 0;
                state.BitLength = 0;
                state.Offset = 1;
            }
            // Rejects calls once Transform has moved the state to Offset 2.
            if (state.Offset != 1 || state.Counter >= 16)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            if (data == null)
            {
                data = new byte[0];
            }
            int position = 0;
            int offset = 0;
            if (state.Counter == 0)
            {
                while (position < (data.Length & (~15)))
                {
                    for (int k = 0; k < 16; k++)
                    {
                        state.Message[k] ^= data[position + k];
                    }
                    GaloisMultiply(state, state.Message);
                    state.BitLength += 128;
                    position += 16;
                }
                offset += position;
            }
            for (position = offset; position < data.Length; position++)
            {
                // Unlike ProcessAad, partial bytes here are XORed straight into Message. Counter
                // tracks how full the block is, and the block is multiplied as soon as Counter
                // reaches 16.
                state.Message[state.Counter] ^= data[offset];
                offset = offset + 1;
                state.Counter = state.Counter + 1;
                if (state.Counter == 16)
                {
                    GaloisMultiply(state, state.Message);
                    state.Counter = 0;
                    state.BitLength += 128;
                }
            }
        }
        /// <summary>
        /// Runs counter mode over any length and may be called repeatedly. When encrypt is true it
        /// reads plaintext from input and writes ciphertext to output; when it is false the roles
        /// swap, reading ciphertext from output and writing plaintext into input. GHASH always runs
        /// over the ciphertext.
        /// </summary>
        public static void Transform(HashState state, byte[] input, byte[] output, bool encrypt)
        {
            if (state.Counter > 16 || state.Counter < 0)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            // On the first call, any pending AAD partial block is hashed, leaving BitLength as the
            // AAD bit count. The counter then steps from J0 to J0+1, and that block is encrypted
            // into Block as the first keystream block.
            if (state.Offset == 1)
            {
                if (state.Counter != 0)
                {
                    state.BitLength += state.Counter * 8;
                    GaloisMultiply(state, state.Message);
                }
                IncrementCounter(state);
                Buffer.BlockCopy(state.Digest, 0, state.Block, 0, 16);
                AesCore.EncryptBlock(state.Block, state.State, state.Index);
                state.Counter = 0;
                state.Offset = 2;
            }
            if (state.Offset != 2)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            if (input == null)
            {
                input = new byte[0];
            }
            int position = 0;
            // The block path runs only when aligned. Each iteration uses the keystream in Block
            // and precomputes the next one, so afterwards Block holds the next unused keystream
            // block with Counter at 0.
            if (state.Counter == 0)
            {
                if (encrypt)
                {
                    for (position = 0; position < (input.Length & (~15)); position += 16)
                    {
                        for (int k = 0; k < 16; k++)
                        {
                            output[position + k] = (byte)(input[position + k] ^ state.Block[k]);
                            state.Message[k] ^= output[position + k];
                        }
                        state.TotalBits += 128;
                        GaloisMultiply(state, state.Message);
                        IncrementCounter(state);
                        Buffer.BlockCopy(state.Digest, 0, state.Block, 0, 16);
                        AesCore.EncryptBlock(state.Block, state.State, state.Index);
                    }
                }
                else
                {
                    for (position = 0; position < (input.Length & (~15)); position += 16)
                    {
                        for (int k = 0; k < 16; k++)
                        {
                            state.Message[k] ^= output[position + k];
                            input[position + k] = (byte)(output[position + k] ^ state.Block[k]);
                        }
                        state.TotalBits += 128;
                        GaloisMultiply(state, state.Message);
                        IncrementCounter(state);
                        Buffer.BlockCopy(state.Digest, 0, state.Block, 0, 16);
                        AesCore.EncryptBlock(state.Block, state.State, state.Index);
                    }
                }
            }
            // Remaining bytes go one at a time. A full block is hashed, and the keystream
            // refreshed, only when the next byte arrives or in CompleteTag, so a partial block can
            // continue across calls.
            for (position = position; position < input.Length; position++)
            {
                if (state.Counter == 16)
                {
                    state.TotalBits += 128;
                    GaloisMultiply(state, state.Message);
                    IncrementCounter(state);
                    Buffer.BlockCopy(state.Digest, 0, state.Block, 0, 16);
                    AesCore.EncryptBlock(state.Block, state.State, state.Index);
                    state.Counter = 0;
                }
                byte cipherByte;
                if (encrypt)
                {
                    output[position] = (byte)(input[position] ^ state.Block[state.Counter]);
                    cipherByte = output[position];
                }
                else
                {
                    cipherByte = output[position];
                    input[position] = (byte)(output[position] ^ state.Block[state.Counter]);
                }
                // Counter indexes both the keystream byte and the accumulator byte.
                state.Message[state.Counter++] ^= cipherByte;
            }
        }
        /// <summary>
        /// Finishes GHASH with a length block holding the AAD bits (BitLength) and then the
        /// ciphertext bits (TotalBits), each as 64-bit big-endian. The result is masked with the
        /// encryption of the saved J0 to give the tag.
        /// </summary>
        public static void CompleteTag(HashState state, byte[] tag)
        {
            if (state.Counter > 16 || state.Counter < 0)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            if (state.Offset != 2)
            {
                throw new CryptographicException("Invalid arguments.");
            }
            // Counter can be 16 here, when Transform's byte loop left a full final block that has
            // not yet been hashed.
            if (state.Counter != 0)
            {
                state.TotalBits += state.Counter * 8;
                GaloisMultiply(state, state.Message);
            }
            WriteUInt32((uint)(state.BitLength >> 32), state.Block, 0);
            WriteUInt32((uint)(state.BitLength), state.Block, 4);
            WriteUInt32((uint)(state.TotalBits >> 32), state.Block, 8);
            WriteUInt32((uint)(state.TotalBits), state.Block, 12);
            for (int k = 0; k < 16; k++)
            {
                state.Message[k] ^= state.Block[k];
            }
            GaloisMultiply(state, state.Message);
            Buffer.BlockCopy(state.Pad, 0, state.Block, 0, 16);
            AesCore.EncryptBlock(state.Block, state.State, state.Index);
            // Writes min(16, tag.Length) bytes, so a shorter array receives a truncated tag;
            // Offset then returns to 0.
            for (int k = 0; k < 16 && k < tag.Length; k++)
            {
                tag[k] = (byte)(state.Block[k] ^ state.Message[k]);
            }
            state.Offset = 0;
        }
        /// <summary>
        /// Reads four bytes big-endian into the low 32 bits, so bytes 01 02 03 04 give 0x01020304.
        /// </summary>
        private static ulong ReadUInt32(byte[] buffer, int offset)
        {
            ulong value = ((ulong)(buffer[offset] << 24) & 0xFF000000) | ((ulong)(buffer[offset + 1] << 16) & 0xFF0000) | ((ulong)(buffer[offset + 2] << 8) & 0xFF00) | ((ulong)(buffer[offset + 3]) & 0xFF);
            return value;
        }
        private static void WriteUInt32(uint value, byte[] buffer, int offset)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)(value);
        }
        /// <summary>
        /// Multiplies block by H in place using the nibble tables. It seeds the accumulator from
        /// the entry for byte 15's low nibble, then walks bytes 15 down to 0. For each nibble it
        /// shifts the 128-bit accumulator right 4 bits, reduces the 4 bits that fall off through
        /// ReductionTable, and XORs in that nibble's entry. The result is written back big-endian,
        /// high word first.
        /// </summary>
        private static void GaloisMultiply(HashState state, byte[] block)
        {
            byte lowNibble = (byte)((block[15]) & 15);
            byte highNibble;
            ulong upper;
            ulong lower = state.WordBuffer[lowNibble];
            upper = state.LongBuffer[lowNibble];
            uint remainder;
            for (int k = 15; k >= 0; k--)
            {
                lowNibble = (byte)((block[k]) & 15);
                highNibble = (byte)((((block[k])) & 0xFF) >> 4);
                // Byte 15's low nibble already seeded the accumulator, so for that byte only the
                // high nibble is processed.
                if (k != 15)
                {
                    remainder = (uint)(lower & 0xF);
                    lower = (upper << 60) | (lower >> 4);
                    upper = upper >> 4;
                    upper ^= ReductionTable[remainder] << 48;
                    lower ^= state.WordBuffer[lowNibble];
                    upper ^= state.LongBuffer[lowNibble];
                }
                remainder = (uint)(lower & 0xF);
                lower = (upper << 60) | (lower >> 4);
                upper = upper >> 4;
                upper ^= ReductionTable[remainder] << 48;
                lower ^= state.WordBuffer[highNibble];
                upper ^= state.LongBuffer[highNibble];
            }
            WriteUInt32((uint)(upper >> 32), block, 0);
            WriteUInt32((uint)(upper), block, 4);
            WriteUInt32((uint)(lower >> 32), block, 8);
            WriteUInt32((uint)(lower), block, 12);
        }
        /// <summary>
        /// Adds one to the last 4 bytes of Digest as a big-endian 32-bit counter. The loop stops at
        /// the first byte that does not wrap to zero, and the carry never reaches byte 11, so …00
        /// 00 FF FF becomes …00 01 00 00.
        /// </summary>
        private static void IncrementCounter(HashState state)
        {
            if (state.Rounds == 0)
            {
                throw new CryptographicException("Too many blocks.");
            }
            state.Rounds--;
            for (int k = 15; k >= 12 && ((state.Digest[k] = (byte)(state.Digest[k] + 1)) & 0xFF) == 0; k--)
            {
            }
        }
    }
}
