/*
 * Encrypts or decrypts byte arrays in place by XORing them with a ChaCha20 keystream built from a
 * 16-word state. SetKeyNonce loads the constants, key, counter and nonce into the state. Update or
 * Process then pass each array to ProcessKeystream, which produces a new 64-byte block whenever
 * the running position reaches a block boundary and increments word 12 after each block. position
 * carries over between calls, so a later call continues inside the current block. Reset zeroes all
 * buffers, and SetByteCount writes the counter words directly.
 */
using System;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Asn1Codec {
    internal sealed partial class ChaCha20Cipher {
        public const int StateWordCount = 16;

        /// <summary>
        /// Twenty rounds run as ten double rounds in ChaChaBlock, each one a column pass followed
        /// by a diagonal pass.
        /// </summary>
        private const int Rounds = 20;

        private uint[] state;   // Used to store a 512-bit block of ChaCha20 algorithm
        private byte[] keyStream;    // 用于存储当前64字节的密钥流
        /// <summary>
        /// position is the offset in keyStream from which the next byte is taken, kept between 0
        /// and 63. byteCount only records the value given to SetByteCount; Update and Process do
        /// not advance it.
        /// </summary>
        private int position;
        private ulong byteCount;

        public ChaCha20Cipher() {
            T = new BlowfishTransform.PlaceholderCa(); 
            state = new uint[StateWordCount];

            // T.v is the 16-word array that ChaChaBlock receives as its working copy, so the
            // rounds never change state itself.
            T.v = new uint[StateWordCount];
            keyStream = new byte[64];
            position = 0;
            byteCount = 0L;

            Reset();
        }

        // 初始化
        public void Reset() {
            // Zeroing state also clears the key, so SetKeyNonce must be called again before the
            // keystream can be used.
            for (var i = 0; i < StateWordCount; i++) state[i] = T.v[i] = 0;

            for (var i = 0; i < 64; i++) this.keyStream[i] = 0;
        
            position = 0;
            byteCount = 0L;
        }

        // 设置密钥、nonce和计数器，供外部调用
        public void SetKeyNonce(byte[] key, byte[] nonce, long counter) {
            InitializeState(state, key, nonce, counter);
            // Setting position to 0 makes the next byte start a new block from the new counter
            // rather than reuse old keyStream bytes.
            position = 0;
        }

        // 用密钥流与数据异或
        public void Update(byte[] buf) {
            // For example, with position 10 and a 60-byte array, the first 54 bytes use keyStream
            // bytes 10 to 63, a new block is produced for the last 6, and position ends at 6.
            ProcessKeystream(buf, state, T.v, keyStream, position);

            position += buf.Length;
            position %= 64;
        }

        // 用密钥流与数据异或，外部调用
        public void Process(byte[] b) { 
            // Has the same effect as Update.
            ProcessKeystream(b, state, T.v, keyStream, position); // 用密钥流与buf异或
     
            position += b.Length;
            position %= 64;    // 当前块中的位置
        }

        // 返回已设置的计数器值
        public ulong GetByteCount() {
            var cnt = byteCount;
            return cnt;
        }

        // 设置计数器：高32位非零时写入第12、13个字，否则只写入第12个字。
        public int SetByteCount(ulong cnt) {
            var hi = (uint)(cnt >> 32);
            var lo = (uint)cnt;

            // The high word is written only when it is nonzero. 0x100000005 sets word 12 to 5 and
            // word 13 to 1, while 7 sets word 12 only and leaves word 13 unchanged.
            if (cnt > 0 && hi > 0) {
                state[12] = lo;
                state[13] = hi;
            } else {
                state[12] = lo;
            }

            byteCount = cnt;
            
            // Always returns 0.
            return 0;
        }

        #region Internal function

        // 生成一个64字节的密钥流块
        private static void ChaChaBlock(int rounds, uint[] input, uint[] x, byte[] output) {
            // The rounds work on the copy in x, because the untouched input is needed again at the
            // end.
            Array.Copy(input, 0, x, 0, StateWordCount); 

            for (var i = rounds; i > 0; i -= 2) {
                // Column pass: quarter-rounds on (0,4,8,12), (1,5,9,13), (2,6,10,14) and
                // (3,7,11,15), each built from add, XOR and rotations by 16, 12, 8 and 7.
                // StateWordCount is used here for its value 16 as a rotation amount.
                x[0] += x[4];
                x[12] = RotateLeft(x[12] ^ x[0], StateWordCount);
                x[8] += x[12];
                x[4] = RotateLeft(x[4] ^ x[8], 12);
                x[0] += x[4];
                x[12] = RotateLeft(x[12] ^ x[0], 8);
                x[8] += x[12];
                x[4] = RotateLeft(x[4] ^ x[8], 7);
                x[1] += x[5];
                x[13] = RotateLeft(x[13] ^ x[1], StateWordCount);
                x[9] += x[13];
                x[5] = RotateLeft(x[5] ^ x[9], 12);
                x[1] += x[5];
                x[13] = RotateLeft(x[13] ^ x[1], 8);
                x[9] += x[13];
                x[5] = RotateLeft(x[5] ^ x[9], 7);
                x[2] += x[6];
                x[14] = RotateLeft(x[14] ^ x[2], StateWordCount);
                x[10] += x[14];
                x[6] = RotateLeft(x[6] ^ x[10], 12);
                x[2] += x[6];
                x[14] = RotateLeft(x[14] ^ x[2], 8);
                x[10] += x[14];
                x[6] = RotateLeft(x[6] ^ x[10], 7);
                x[3] += x[7];
                x[15] = RotateLeft(x[15] ^ x[3], StateWordCount);
                x[11] += x[15];
                x[7] = RotateLeft(x[7] ^ x[11], 12);
                x[3] += x[7];
                x[15] = RotateLeft(x[15] ^ x[3], 8);
                x[11] += x[15];
                x[7] = RotateLeft(x[7] ^ x[11], 7);
                // Diagonal pass: the same quarter-round applied to (0,5,10,15), (1,6,11,12),
                // (2,7,8,13) and (3,4,9,14).
                x[0] += x[5];
                x[15] = RotateLeft(x[15] ^ x[0], StateWordCount);
                x[10] += x[15];
                x[5] = RotateLeft(x[5] ^ x[10], 12);
                x[0] += x[5];
                x[15] = RotateLeft(x[15] ^ x[0], 8);
                x[10] += x[15];
                x[5] = RotateLeft(x[5] ^ x[10], 7);
                x[1] += x[6];
                x[12] = RotateLeft(x[12] ^ x[1], StateWordCount);
                x[11] += x[12];
                x[6] = RotateLeft(x[6] ^ x[11], 12);
                x[1] += x[6];
                x[12] = RotateLeft(x[12] ^ x[1], 8);
                x[11] += x[12];
                x[6] = RotateLeft(x[6] ^ x[11], 7);
                x[2] += x[7];
                x[13] = RotateLeft(x[13] ^ x[2], StateWordCount);
                x[8] += x[13];
                x[7] = RotateLeft(x[7] ^ x[8], 12);
                x[2] += x[7];
                x[13] = RotateLeft(x[13] ^ x[2], 8);
                x[8] += x[13];
                x[7] = RotateLeft(x[7] ^ x[8], 7);
                x[3] += x[4];
                x[14] = RotateLeft(x[14] ^ x[3], StateWordCount);
                x[9] += x[14];
                x[4] = RotateLeft(x[4] ^ x[9], 12);
                x[3] += x[4];
                x[14] = RotateLeft(x[14] ^ x[3], 8);
                x[9] += x[14];
                x[4] = RotateLeft(x[4] ^ x[9], 7);
            }

            // The input words are added back to the round output because the rounds alone can be
            // inverted. Each sum is written little-endian, with word i at bytes 4i to 4i+3.
            for (var i = 0; i < StateWordCount; i++) WriteUInt32LE(x[i] + input[i], output, i * 4);
        }

        // 按小端顺序读取四个字节：buf[j] | buf[j + 1] << 8 | buf[j + 2] << 16 | buf[j + 3] << 24
        private static uint ReadUInt32LE(byte[] buf, int j) {
            // Bytes j to j+3 must lie inside buf; they are combined with the lowest byte first.
            var r = (uint)(buf[j] & 0xff | (buf[j + 1] & 0xff) << 8 | (buf[j + 2] & 0xff) << 16 | (buf[j + 3] & 0xff) << 24);

            return r;
        } 

        // 把一个整数的各个位移动到从指定字节开始的字节数组中
        public static void WriteUInt32LE(uint buf, byte[] j, int pos) {
            // Writes the value buf into j at pos to pos+3, low byte first; pos is a local copy, so
            // the caller's index does not move.
            j[pos++] = (byte)(buf & 0xff);
            j[pos++] = (byte)(buf >> 8 & 0xff);
            j[pos++] = (byte)(buf >> 16 & 0xff);
            j[pos++] = (byte)(buf >> 24 & 0xff);
        }

        // 循环左移位，移动后尾部又送入头部
        private static uint RotateLeft(uint x, int i) {
            // C# masks a uint shift count to its low five bits, so x >> -i shifts right by 32 - i;
            // for i = 12, -12 & 31 is 20.
            var rst = x << i | x >> -i; 

            return rst;
        } // 实质上实现32位左旋转
        #endregion
      
        // 用常量、密钥、计数器和nonce初始化ChaCha20状态
        public static void InitializeState(uint[] state, byte[] key, byte[] nonce, long counter) {
            #region Initialize the ChaCha20 Key, Nonce and Counter
            // Words 0 to 3 receive the fixed ChaCha20 constant words and words 4 to 11 the key,
            // read little-endian, so key must supply at least 32 bytes.
            Array.Copy(Sigma, 0, state, 0, 4);  // 制定的ChaCha20的识别常量

            state[4] = ReadUInt32LE(key, 0);
            state[5] = ReadUInt32LE(key, 4);
            state[6] = ReadUInt32LE(key, 8);
            state[7] = ReadUInt32LE(key, 12);
            state[8] = ReadUInt32LE(key, 16);
            state[9] = ReadUInt32LE(key, 20);
            state[10] = ReadUInt32LE(key, 24);
            state[11] = ReadUInt32LE(key, 28); // 共256位
            
            // A 12-byte nonce gives a 32-bit counter in word 12. An 8-byte nonce gives a 64-bit
            // counter, low word in 12 and high word in 13. Any other length leaves words 12 to 15
            // unchanged.
            if (nonce.Length == 12) {
                // With a 12-byte nonce only the low 32 bits of counter are used.
                state[12] = (uint)counter;   
                state[13] = ReadUInt32LE(nonce, 0);
                state[14] = ReadUInt32LE(nonce, 4);
                state[15] = ReadUInt32LE(nonce, 8); // 共96位
            } else if (nonce.Length == 8) {
                state[12] = (uint)counter;
                state[13] = (uint)(counter >> 32);
                state[14] = ReadUInt32LE(nonce, 0);
                state[15] = ReadUInt32LE(nonce, 4); // 共128位
            }
            #endregion
        }

        #region Consistent with the operation method of multiple injections into the ciphertext array

        internal static void ProcessKeystream(byte[] data, uint[] state, uint[] working, byte[] keyStream, int position) {
            int offset;

            // Each byte's keystream offset is counted from the saved position; empty data changes
            // nothing, not even the counter.
            for (var j = 0; j < data.Length; j++) {
                offset = (j + position) % 64;
                if (offset == 0) {
                    // A block is produced from the current counter before word 12 is incremented,
                    // so the first block after SetKeyNonce uses the counter that was passed to it.
                    ChaChaBlock(Rounds, state, working, keyStream); // 初始值为state，这里给出一个一开始的密钥流。

                    // Only word 12 is incremented. When it wraps to zero the call throws, and any
                    // bytes before this block have already been changed.
                    if (++state[12] == 0) throw new CryptographicException("The ChaCha counter overflow.");
                }

                data[j] = (byte)(keyStream[offset] ^ data[j]);    // 修改data[j]为密钥流与Input异或的值
            }
        }

        #endregion

        #region memberData
        private static uint[] Sigma = { 0x61707865, 0x3320646E, 0x79622D32, 0x6B206574 };
        #endregion
    }
}
