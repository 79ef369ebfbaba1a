/*
 * Generates a ChaCha keystream and XORs it in place into caller buffers. A 16-word state is filled
 * from fixed constants, a 32-byte key, a counter and an 8- or 12-byte nonce. Each 64-byte
 * keystream block comes from 20 rounds over a copy of that state, and word 12 is incremented after
 * every block. The current block and the offset into it are kept between calls, so successive
 * calls continue one stream rather than restarting it. SetKeyAndNonce must run before the first
 * XOR, and Reset zeroes the state, key words included.
 */
namespace SqlFunctions {
    using System;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal sealed class ChaCha20Core {
        /// <summary>
        /// Input words as laid out by InitState: 0-3 constants, 4-11 key, 12-15 counter and nonce;
        /// word 12 advances once per generated block.
        /// </summary>
        private uint[] state = new uint[0x10];
        /// <summary>
        /// Scratch copy the rounds run on, so the input state survives each block unchanged.
        /// </summary>
        private uint[] workingState = new uint[0x10];
        /// <summary>
        /// Most recent 64-byte keystream block; bytes not yet used stay here for the next call.
        /// </summary>
        private byte[] keyStream = new byte[0x40];
        /// <summary>
        /// Offset 0-63 into keyStream where the next call starts; at 0 a fresh block is computed
        /// before the first byte is XORed.
        /// </summary>
        private int position;
        private ulong blockCount;
        private static uint[] Sigma = new uint[] { 0x61707865, 0x3320646e, 0x79622d32, 0x6b206574 };

        public ChaCha20Core() {
            this.Reset();
        }

        public void Reset() {
            for (int i = 0; i < 0x10; i++) {
                this.state[i] = this.workingState[i] = 0;
            }
            for (int j = 0; j < 0x40; j++) {
                this.keyStream[j] = 0;
            }
            this.position = 0;
            this.blockCount = 0L;
        }

        public void SetKeyAndNonce(byte[] key, byte[] nonce, long counter) {
            InitState(this.state, key, nonce, counter);
        }

        public void XorKeyStream(byte[] data) {
            ProcessBytes(data, this.state, this.workingState, this.keyStream, this.position);
            // Advance modulo 64: after XORing 10 bytes the position is 10, so a following 60-byte
            // call uses bytes 10-63 of the same block and computes the next block at its 55th
            // byte.
            this.position += data.Length;
            this.position %= 0x40;
        }

        /// <summary>
        /// Same steps as XorKeyStream; both share one stream position and one counter.
        /// </summary>
        public void ApplyKeyStream(byte[] data) {
            ProcessBytes(data, this.state, this.workingState, this.keyStream, this.position);
            this.position += data.Length;
            this.position %= 0x40;
        }

        /// <summary>
        /// Runs rounds/2 double rounds on x: the first four quarter rounds mix the columns
        /// (0,4,8,12) to (3,7,11,15), the next four the diagonals (0,5,10,15) to (3,4,9,14); 20
        /// rounds give 10 passes.
        /// </summary>
        private static void ComputeBlock(int rounds, uint[] input, uint[] x, byte[] output) {
            Array.Copy(input, 0, x, 0, 0x10);
            for (int i = rounds; i > 0; i -= 2) {
                x[0] += x[4];
                x[12] = RotateLeft(x[12] ^ x[0], 0x10);
                x[8] += x[12];
                x[4] = RotateLeft(x[4] ^ x[8], 12);
                x[0] += x[4];
                x[12] = RotateLeft(x[12] ^ x[0], 8);
                x[8] += x[12];
                x[4] = RotateLeft(x[4] ^ x[8], 7);
                x[1] += x[5];
                x[13] = RotateLeft(x[13] ^ x[1], 0x10);
                x[9] += x[13];
                x[5] = RotateLeft(x[5] ^ x[9], 12);
                x[1] += x[5];
                x[13] = RotateLeft(x[13] ^ x[1], 8);
                x[9] += x[13];
                x[5] = RotateLeft(x[5] ^ x[9], 7);
                x[2] += x[6];
                x[14] = RotateLeft(x[14] ^ x[2], 0x10);
                x[10] += x[14];
                x[6] = RotateLeft(x[6] ^ x[10], 12);
                x[2] += x[6];
                x[14] = RotateLeft(x[14] ^ x[2], 8);
                x[10] += x[14];
                x[6] = RotateLeft(x[6] ^ x[10], 7);
                x[3] += x[7];
                x[15] = RotateLeft(x[15] ^ x[3], 0x10);
                x[11] += x[15];
                x[7] = RotateLeft(x[7] ^ x[11], 12);
                x[3] += x[7];
                x[15] = RotateLeft(x[15] ^ x[3], 8);
                x[11] += x[15];
                x[7] = RotateLeft(x[7] ^ x[11], 7);
                x[0] += x[5];
                x[15] = RotateLeft(x[15] ^ x[0], 0x10);
                x[10] += x[15];
                x[5] = RotateLeft(x[5] ^ x[10], 12);
                x[0] += x[5];
                x[15] = RotateLeft(x[15] ^ x[0], 8);
                x[10] += x[15];
                x[5] = RotateLeft(x[5] ^ x[10], 7);
                x[1] += x[6];
                x[12] = RotateLeft(x[12] ^ x[1], 0x10);
                x[11] += x[12];
                x[6] = RotateLeft(x[6] ^ x[11], 12);
                x[1] += x[6];
                x[12] = RotateLeft(x[12] ^ x[1], 8);
                x[11] += x[12];
                x[6] = RotateLeft(x[6] ^ x[11], 7);
                x[2] += x[7];
                x[13] = RotateLeft(x[13] ^ x[2], 0x10);
                x[8] += x[13];
                x[7] = RotateLeft(x[7] ^ x[8], 12);
                x[2] += x[7];
                x[13] = RotateLeft(x[13] ^ x[2], 8);
                x[8] += x[13];
                x[7] = RotateLeft(x[7] ^ x[8], 7);
                x[3] += x[4];
                x[14] = RotateLeft(x[14] ^ x[3], 0x10);
                x[9] += x[14];
                x[4] = RotateLeft(x[4] ^ x[9], 12);
                x[3] += x[4];
                x[14] = RotateLeft(x[14] ^ x[3], 8);
                x[9] += x[14];
                x[4] = RotateLeft(x[4] ^ x[9], 7);
            }
            // Each result word is added to its input word and written little-endian, word j
            // landing at bytes 4j to 4j+3 of the 64-byte block.
            for (int j = 0; j < 0x10; j++) {
                WriteUInt32LE(x[j] + input[j], output, j * 4);
            }
        }

        /// <summary>
        /// Assembles four bytes little-endian, so bytes 01 02 03 04 give 0x04030201; offset+3 must
        /// lie inside the buffer.
        /// </summary>
        private static uint ReadUInt32LE(byte[] buffer, int offset) {
            return ((((uint) (buffer[offset] & 0xff)) | (((uint) buffer[offset + 1] << 8) & 0xff00)) | (((uint) buffer[offset + 2] << 0x10) & 0xff0000)) | (((uint) buffer[offset + 3] << 0x18) & 0xff000000);
        }

        public static void WriteUInt32LE(uint value, byte[] output, int offset) {
            output[offset++] = (byte) value;
            output[offset++] = (byte) (value >> 8);
            output[offset++] = (byte) (value >> 0x10);
            output[offset++] = (byte) (value >> 0x18);
        }

        /// <summary>
        /// C# masks a uint shift count to its low five bits, so &gt;&gt; -count is &gt;&gt; (32 -
        /// count): count 7 shifts right by 25. The callers pass only 16, 12, 8 and 7.
        /// </summary>
        private static uint RotateLeft(uint value, int count) {
            return ((value << count) | (value >> -count));
        }

        /// <summary>
        /// The key is read as eight little-endian words from its first 32 bytes. A 12-byte nonce
        /// puts a 32-bit counter in word 12, dropping the high half of counter; an 8-byte nonce
        /// spreads a 64-bit counter over words 12-13. For any other nonce length words 12-15 keep
        /// what they held.
        /// </summary>
        public static void InitState(uint[] state, byte[] key, byte[] nonce, long counter) {
            Array.Copy(Sigma, 0, state, 0, 4);
            state[4] = ReadUInt32LE(key, 0);
            state[5] = ReadUInt32LE(key, 4);
            state[6] = ReadUInt32LE(key, 8);
            state[7] = ReadUInt32LE(key, 12);
            state[8] = ReadUInt32LE(key, 0x10);
            state[9] = ReadUInt32LE(key, 20);
            state[10] = ReadUInt32LE(key, 0x18);
            state[11] = ReadUInt32LE(key, 0x1c);
            if (nonce.Length == 12) {
                state[12] = (uint) counter;
                state[13] = ReadUInt32LE(nonce, 0);
                state[14] = ReadUInt32LE(nonce, 4);
                state[15] = ReadUInt32LE(nonce, 8);
            } else if (nonce.Length == 8) {
                state[12] = (uint) counter;
                state[13] = (uint) (counter >> 0x20);
                state[14] = ReadUInt32LE(nonce, 0);
                state[15] = ReadUInt32LE(nonce, 4);
            }
        }

        /// <summary>
        /// offset is the caller's stream position; a new block is generated whenever the combined
        /// index wraps to 0, including at the first byte when offset is 0.
        /// </summary>
        internal static void ProcessBytes(byte[] data, uint[] state, uint[] working, byte[] keyStream, int offset) {
            for (int n = 0; n < data.Length; n++) {
                int index = (n + offset) % 0x40;
                if (index == 0) {
                    ComputeBlock(20, state, working, keyStream);
                    // Only word 12 is incremented; when it wraps from 0xFFFFFFFF to 0 the call
                    // throws, with the earlier bytes of data already XORed in place.
                    uint counter = ++state[12];
                    if (counter == 0) {
                        throw new CryptographicException("The ChaCha counter overflow.");
                    }
                }
                data[n] = (byte) (keyStream[index] ^ data[n]);
            }
        }
    }
}
