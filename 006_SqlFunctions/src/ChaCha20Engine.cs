/*
 * Implements the ChaCha20 core shared by the encryptor and decryptor: InitState lays out the
 * 16-word state from constants, key, counter and nonce, XorKeystream XORs data with 64-byte
 * keystream blocks, and ChaChaRounds produces each block. The counter in state word 12 is bumped
 * after every block, so callers must keep their state and keystream arrays alive between calls for
 * the stream to continue. Deriving from ChaCha20Cipher lets the provider hand out this class as a
 * SymmetricAlgorithm with that class's sizes and transform factories.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
    internal sealed class ChaCha20Engine : ChaCha20Cipher
    {
        /// <summary>
        /// Words 0-3 take the constants and words 4-11 the key read little-endian, so the key must
        /// hold at least 32 bytes.
        /// </summary>
        internal static void InitState(uint[] state, byte[] key, byte[] nonce, long counter)
        {
            SystemHelper.CopyArray(ChaCha20Engine.Sigma, 0, state, 0, 4);
            state[4] = ChaCha20Engine.LoadUInt32LE(key, 0);
            state[5] = ChaCha20Engine.LoadUInt32LE(key, 4);
            state[6] = ChaCha20Engine.LoadUInt32LE(key, 8);
            state[7] = ChaCha20Engine.LoadUInt32LE(key, 12);
            state[8] = ChaCha20Engine.LoadUInt32LE(key, 16);
            state[9] = ChaCha20Engine.LoadUInt32LE(key, 20);
            state[10] = ChaCha20Engine.LoadUInt32LE(key, 24);
            state[11] = ChaCha20Engine.LoadUInt32LE(key, 28);
            // A 12-byte nonce leaves room for only a 32-bit counter in word 12, so only the low 32
            // bits of counter are used.
            if (nonce.Length == 12)
            {
                state[12] = (uint)counter;
                state[13] = ChaCha20Engine.LoadUInt32LE(nonce, 0);
                state[14] = ChaCha20Engine.LoadUInt32LE(nonce, 4);
                state[15] = ChaCha20Engine.LoadUInt32LE(nonce, 8);
            }
            else if (nonce.Length == 8)
            {
                // An 8-byte nonce gives a 64-bit counter, split low word then high word across
                // words 12 and 13.
                state[12] = (uint)counter;
                state[13] = (uint)(counter >> 32);
                state[14] = ChaCha20Engine.LoadUInt32LE(nonce, 0);
                state[15] = ChaCha20Engine.LoadUInt32LE(nonce, 4);
            }
        }
        /// <summary>
        /// position is where the previous call stopped inside the current keystream block; a new
        /// block is generated only when the running offset reaches a multiple of 64. With position
        /// 60 and 10 bytes, bytes 0-3 use keystream bytes 60-63 left from the last call, and byte 4
        /// triggers a new block and uses its byte 0. The caller must advance its own position,
        /// since this parameter is a copy.
        /// </summary>
        internal static void XorKeystream(byte[] data, uint[] state, uint[] workingState, byte[] keystream, int position)
        {
            int offset;
            int index = 0;
            while (index < data.Length)
            {
                offset = (index + position) % 64;
                if (offset == 0)
                {
                    ChaCha20Engine.ChaChaRounds(20, state, workingState, keystream);
                    // The counter moves on after the block is made, so the first block uses the
                    // starting counter; once word 12 wraps to zero the call throws.
                    if ((state[12] += 1u) == 0u)
                    {
                        throw new CryptographicException("The ChaCha counter overflow.");
                    }
                }
                data[index] = (byte)(keystream[offset] ^ data[index]);
                index++;
            }
        }
        /// <summary>
        /// Copies input into working so the state itself is untouched by the rounds, then adds
        /// input back word by word and writes the 16 sums little-endian into the 64-byte output.
        /// </summary>
        protected static void ChaChaRounds(int rounds, uint[] input, uint[] working, byte[] output)
        {
            SystemHelper.CopyArray(input, 0, working, 0, 16);
            int round = rounds;
            // Each pass does two rounds, a column round then a diagonal round, so 20 rounds take
            // 10 passes.
            while (round > 0)
            {
                // Quarter round on column 0, 4, 8, 12: add, XOR, then rotate by 16, 12, 8 and 7;
                // the next three groups repeat it for the other columns.
                working[0] += working[4];
                working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[0], 16);
                working[8] += working[12];
                working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[8], 12);
                working[0] += working[4];
                working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[0], 8);
                working[8] += working[12];
                working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[8], 7);
                working[1] += working[5];
                working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[1], 16);
                working[9] += working[13];
                working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[9], 12);
                working[1] += working[5];
                working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[1], 8);
                working[9] += working[13];
                working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[9], 7);
                working[2] += working[6];
                working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[2], 16);
                working[10] += working[14];
                working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[10], 12);
                working[2] += working[6];
                working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[2], 8);
                working[10] += working[14];
                working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[10], 7);
                working[3] += working[7];
                working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[3], 16);
                working[11] += working[15];
                working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[11], 12);
                working[3] += working[7];
                working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[3], 8);
                working[11] += working[15];
                working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[11], 7);
                // The second half runs the same quarter round on the diagonals 0-5-10-15,
                // 1-6-11-12, 2-7-8-13 and 3-4-9-14.
                working[0] += working[5];
                working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[0], 16);
                working[10] += working[15];
                working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[10], 12);
                working[0] += working[5];
                working[15] = ChaCha20Engine.RotateLeft(working[15] ^ working[0], 8);
                working[10] += working[15];
                working[5] = ChaCha20Engine.RotateLeft(working[5] ^ working[10], 7);
                working[1] += working[6];
                working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[1], 16);
                working[11] += working[12];
                working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[11], 12);
                working[1] += working[6];
                working[12] = ChaCha20Engine.RotateLeft(working[12] ^ working[1], 8);
                working[11] += working[12];
                working[6] = ChaCha20Engine.RotateLeft(working[6] ^ working[11], 7);
                working[2] += working[7];
                working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[2], 16);
                working[8] += working[13];
                working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[8], 12);
                working[2] += working[7];
                working[13] = ChaCha20Engine.RotateLeft(working[13] ^ working[2], 8);
                working[8] += working[13];
                working[7] = ChaCha20Engine.RotateLeft(working[7] ^ working[8], 7);
                working[3] += working[4];
                working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[3], 16);
                working[9] += working[14];
                working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[9], 12);
                working[3] += working[4];
                working[14] = ChaCha20Engine.RotateLeft(working[14] ^ working[3], 8);
                working[9] += working[14];
                working[4] = ChaCha20Engine.RotateLeft(working[4] ^ working[9], 7);
                round -= 2;
            }
            int index = 0;
            while (index < 16)
            {
                // The uint sums wrap modulo 2^32 in the default unchecked context.
                ChaCha20Engine.StoreUInt32LE(working[index] + input[index], output, index * 4);
                index++;
            }
        }
        /// <summary>
        /// Reads four bytes least significant first: bytes 01 02 03 04 give 0x04030201.
        /// </summary>
        public static uint LoadUInt32LE(byte[] buffer, int offset)
        {
            uint result = ((uint)buffer[offset] & 255u) | (((uint)buffer[offset + 1] << 8) & 65280u) | (((uint)buffer[offset + 2] << 16) & 16711680u) | (((uint)buffer[offset + 3] << 24) & 4278190080u);
            return result;
        }
        /// <summary>
        /// Inverse of LoadUInt32LE: 0x04030201 is written as 01 02 03 04 starting at offset.
        /// </summary>
        public static void StoreUInt32LE(uint value, byte[] buffer, int offset)
        {
            buffer[offset++] = (byte)value;
            buffer[offset++] = (byte)(value >> 8);
            buffer[offset++] = (byte)(value >> 16);
            buffer[offset++] = (byte)(value >> 24);
        }
        /// <summary>
        /// C# masks a uint shift count to its low 5 bits, so -bits acts as 32 - bits: with bits 7,
        /// value &gt;&gt; 25 supplies the high bits that wrap around.
        /// </summary>
        private static uint RotateLeft(uint value, int bits)
        {
            uint result = (value << bits) | (value >> -bits);
            return result;
        }
        /// <summary>
        /// Fixed words copied into state words 0-3, ahead of the key.
        /// </summary>
        private static uint[] Sigma = new uint[]
        {
            1634760805u,
            857760878u,
            2036477234u,
            1797285236u
        };
    }
}
