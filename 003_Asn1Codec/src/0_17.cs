/*
 * Computes MD5 digests as a HashAlgorithm subclass, and a 36-byte digest made of an MD5 result
 * followed by a SHA-1 result. Md5Hasher keeps four chaining words, a two-word bit count and a
 * 64-byte pending buffer. HashCore fills the buffer and runs Transform on each complete 64-byte
 * block. HashFinal pads the message, appends the bit count and writes out the chaining words.
 * DualHashAlgorithm passes every input slice to an Md5Hasher and to a SHA-1 instance, then joins
 * the two results in HashFinal. Initialize must run before hashing, because it sets the starting
 * chaining values and, in DualHashAlgorithm, creates both inner hashers.
 */
using System;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Asn1Codec {
    /// <summary>
    /// MD5 over input of any length: state holds the chaining words a, b, c, d, context.offsets
    /// holds the message length in bits as a low and a high word, and context.payload holds the
    /// bytes of a block that is not yet full.
    /// </summary>
    internal sealed class Md5Hasher : System.Security.Cryptography.HashAlgorithm {
        #region Constants
        /// <summary>
        /// Left-rotation amounts for the four MD5 rounds, four per round; Transform pairs each left
        /// shift by S with a right shift by 32 minus S, so S11 = 7 goes with a right shift of 25.
        /// </summary>
        private const int S11 = 7;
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
        #endregion
    
        // Buffer for temporarily storing the 4 integers
        private uint[] state;
    
        // Buffer for storing the number of bits contained in the buffer and the 64-byte buffer that stores the final block of bytes
        private WhoisQuery.ResponseBuffers context;
    
        /// <summary>
        /// The bit counter and the 64-byte buffer are allocated before Initialize because
        /// Initialize writes into both arrays. A HashSizeValue of 128 bits gives a 16-byte digest.
        /// </summary>
        public Md5Hasher() {
            context = new WhoisQuery.ResponseBuffers();
            state = new uint[4];
    
            context.offsets = new uint[2];
            context.payload = new byte[64];
            
            HashSizeValue = 128;

            Initialize();
        }
    
        // 复制Hash计算过程中的临时数据
        public object Clone() {
            // Copies the chaining words, bit count and pending bytes into a new instance, so the
            // copy can carry on or finish the digest of the same prefix without affecting this
            // one.
            var h = new Md5Hasher();
    
            for (var i = 0; i < state.Length; i++) h.state[i] = state[i];
           
            for (var i = 0; i < context.offsets.Length; i++) h.context.offsets[i] = context.offsets[i];
            
            for (var i = 0; i < context.payload.Length; i++) h.context.payload[i] = context.payload[i];
            
            return h;
        }
    
        // Initialization for starting a new Hash computation
        public override void Initialize() {
            // The total number of bits = 0
            context.offsets[0] = context.offsets[1] = 0; 
    
            // MD5 的初始链接变量
            state[0] = 1732584193;
            state[1] = 4023233417;
            state[2] = 0x98badcfe;
            state[3] = 271733878;
    
            // Clearing the buffer drops every byte of an earlier message, and with the bit count
            // at zero the next HashCore writes from buffer offset 0.
            for (var i = 0; i < context.payload.Length; i++) context.payload[i] = 0;
        }

        
        // 返回内部状态数组
        public uint[] GetState() {
            // Returns the live chaining array itself, not a copy, so writing through the result
            // changes the running digest.
            uint[] Q = state;
            
            return Q;
        }
    
        // 完成hash计算时，返回包含最终结果的数组。
        protected override byte[] HashFinal() { 
            uint AvailableBytes;    // 记录当前64字节的数据中有多少可用数据
            uint FillBytes;         // 需要填充多少字节到buckte里
            // The bit count is serialized before any padding because the HashCore calls below add
            // the padding and length bytes to the count; the 8 bytes appended are the original
            // length, low word first.
            var total = ToByteArray(context.offsets); // 记录Hash过程中表示数据总位数的两个整数的值
    
            // 填充到长度模64为56，再追加8字节的总位数。
            AvailableBytes = context.offsets[0] >> 3 & 63;
            // AvailableBytes is the number of bytes already buffered, and the padding brings the
            // total to 56 mod 64 so that the 8 length bytes end a block. For example, 10 buffered
            // bytes get 46 padding bytes (10+46+8=64), 60 get 60 (60+60+8=128, two blocks), and 56
            // get 64, so at least one padding byte is always added.
            FillBytes = AvailableBytes < 56 ? 56 - AvailableBytes : 120 - AvailableBytes;
    
            var b = new byte[FillBytes];
            // The first padding byte has only its top bit set; every later padding byte is zero.
            b[0] = 0x80;  // 符合公式
    
            for (var i = 1; i < (long)FillBytes; i++) b[i] = 0;
    
            // Padding and length go through HashCore, so the last one or two blocks are
            // transformed and the buffer is left empty.
            HashCore(b, 0, b.Length);
            HashCore(total, 0, total.Length);
    
            // Each chaining word is written low byte first, in the order a, b, c, d, which gives
            // 16 bytes.
            HashValue = ToByteArray(state);   // 计算出的HashValue就是state中的四个字段值,被返回的HashValue在调用ComputeHash的时候返回
            
            return HashValue;
        }
    
        // Performs transformation of four-step operations on a 512-bit byte array
        private void Transform(byte[] ctx) {
            uint a, b, c, d;
            // ctx must hold at least 64 bytes, since block[15] is read; only the first sixteen
            // little-endian words are used.
            var block = ToUInt32Array(ctx);
           
            a = state[0];
            b = state[1];
            c = state[2];
            d = state[3];
            
            // Round one, 16 steps with F = (b AND c) OR (NOT b AND d), taking message words 0 to
            // 15 in order. Each step adds F, a word and an MD5 step constant, rotates left, then
            // adds the register that comes next in the cycle.
            a += (b & c | ~b & d) + block[0] + 3614090360u; a = a << S11 | a >> 25; a += b;
            d += (a & b | ~a & c) + block[1] + 3905402710u; d = d << S12 | d >> 20; d += a;
            c += (d & a | ~d & b) + block[2] + 606105819u; c = c << S13 | c >> 15; c += d;
            b += (c & d | ~c & a) + block[3] + 3250441966u; b = b << S14 | b >> 10; b += c;
            a += (b & c | ~b & d) + block[4] + 4118548399u; a = a << S11 | a >> 25; a += b;
            d += (a & b | ~a & c) + block[5] + 1200080426u; d = d << S12 | d >> 20; d += a;
            c += (d & a | ~d & b) + block[6] + 2821735955u; c = c << S13 | c >> 15; c += d;
            b += (c & d | ~c & a) + block[7] + 4249261313u; b = b << S14 | b >> 10; b += c;
            a += (b & c | ~b & d) + block[8] + 1770035416u; a = a << S11 | a >> 25; a += b;
            d += (a & b | ~a & c) + block[9] + 2336552879u; d = d << S12 | d >> 20; d += a;
            c += (d & a | ~d & b) + block[10] + 4294925233u; c = c << S13 | c >> 15; c += d;
            b += (c & d | ~c & a) + block[11] + 2304563134u; b = b << S14 | b >> 10; b += c;
            a += (b & c | ~b & d) + block[12] + 1804603682u; a = a << S11 | a >> 25; a += b;
            d += (a & b | ~a & c) + block[13] + 4254626195u; d = d << S12 | d >> 20; d += a;
            c += (d & a | ~d & b) + block[14] + 2792965006u; c = c << S13 | c >> 15; c += d;
            b += (c & d | ~c & a) + block[15] + 1236535329u; b = b << S14 | b >> 10; b += c;
    
    
            // Round two uses G = (b AND d) OR (c AND NOT d) and takes words starting at 1 with a
            // stride of 5 mod 16: 1, 6, 11, 0, and so on.
            a += (b & d | c & ~d) + block[1] + 4129170786u; a = a << S21 | a >> 27; a += b;
            d += (a & c | b & ~c) + block[6] + 3225465664u; d = d << S22 | d >> 23; d += a;
            c += (d & b | a & ~b) + block[11] + 643717713u; c = c << S23 | c >> 18; c += d;
            b += (c & a | d & ~a) + block[0] + 3921069994u; b = b << S24 | b >> 12; b += c;
            a += (b & d | c & ~d) + block[5] + 3593408605u; a = a << S21 | a >> 27; a += b;
            d += (a & c | b & ~c) + block[10] + 38016083u; d = d << S22 | d >> 23; d += a;
            c += (d & b | a & ~b) + block[15] + 3634488961u; c = c << S23 | c >> 18; c += d;
            b += (c & a | d & ~a) + block[4] + 3889429448u; b = b << S24 | b >> 12; b += c;
            a += (b & d | c & ~d) + block[9] + 568446438u; a = a << S21 | a >> 27; a += b;
            d += (a & c | b & ~c) + block[14] + 3275163606u; d = d << S22 | d >> 23; d += a;
            c += (d & b | a & ~b) + block[3] + 4107603335u; c = c << S23 | c >> 18; c += d;
            b += (c & a | d & ~a) + block[8] + 1163531501u; b = b << S24 | b >> 12; b += c;
            a += (b & d | c & ~d) + block[13] + 2850285829u; a = a << S21 | a >> 27; a += b;
            d += (a & c | b & ~c) + block[2] + 4243563512u; d = d << S22 | d >> 23; d += a;
            c += (d & b | a & ~b) + block[7] + 1735328473u; c = c << S23 | c >> 18; c += d;
            b += (c & a | d & ~a) + block[12] + 2368359562u; b = b << S24 | b >> 12; b += c;
    
    
            // Round three uses H = b XOR c XOR d and takes words starting at 5 with a stride of 3:
            // 5, 8, 11, 14, 1, and so on.
            a += (b ^ c ^ d) + block[5] + 4294588738u; a = a << S31 | a >> 28; a += b;
            d += (a ^ b ^ c) + block[8] + 2272392833u; d = d << S32 | d >> 21; d += a;
            c += (d ^ a ^ b) + block[11] + 1839030562u; c = c << S33 | c >> 16; c += d;
            b += (c ^ d ^ a) + block[14] + 4259657740u; b = b << S34 | b >> 9; b += c;
            a += (b ^ c ^ d) + block[1] + 2763975236u; a = a << S31 | a >> 28; a += b;
            d += (a ^ b ^ c) + block[4] + 1272893353u; d = d << S32 | d >> 21; d += a;
            c += (d ^ a ^ b) + block[7] + 4139469664u; c = c << S33 | c >> 16; c += d;
            b += (c ^ d ^ a) + block[10] + 3200236656u; b = b << S34 | b >> 9; b += c;
            a += (b ^ c ^ d) + block[13] + 681279174u; a = a << S31 | a >> 28; a += b;
            d += (a ^ b ^ c) + block[0] + 3936430074u; d = d << S32 | d >> 21; d += a;
            c += (d ^ a ^ b) + block[3] + 3572445317u; c = c << S33 | c >> 16; c += d;
            b += (c ^ d ^ a) + block[6] + 76029189u; b = b << S34 | b >> 9; b += c;
            a += (b ^ c ^ d) + block[9] + 3654602809u; a = a << S31 | a >> 28; a += b;
            d += (a ^ b ^ c) + block[12] + 3873151461u; d = d << S32 | d >> 21; d += a;
            c += (d ^ a ^ b) + block[15] + 530742520u; c = c << S33 | c >> 16; c += d;
            b += (c ^ d ^ a) + block[2] + 3299628645u; b = b << S34 | b >> 9; b += c;
    
    
            // Round four uses I = c XOR (b OR NOT d) and takes words starting at 0 with a stride
            // of 7: 0, 7, 14, 5, and so on.
            a += (c ^ (b | ~d)) + block[0] + 4096336452u; a = a << S41 | a >> 26; a += b;
            d += (b ^ (a | ~c)) + block[7] + 1126891415u; d = d << S42 | d >> 22; d += a;
            c += (a ^ (d | ~b)) + block[14] + 2878612391u; c = c << S43 | c >> 17; c += d;
            b += (d ^ (c | ~a)) + block[5] + 4237533241u; b = b << S44 | b >> 11; b += c;
            a += (c ^ (b | ~d)) + block[12] + 1700485571u; a = a << S41 | a >> 26; a += b;
            d += (b ^ (a | ~c)) + block[3] + 2399980690u; d = d << S42 | d >> 22; d += a;
            c += (a ^ (d | ~b)) + block[10] + 4293915773u; c = c << S43 | c >> 17; c += d;
            b += (d ^ (c | ~a)) + block[1] + 2240044497u; b = b << S44 | b >> 11; b += c;
            a += (c ^ (b | ~d)) + block[8] + 1873313359u; a = a << S41 | a >> 26; a += b;
            d += (b ^ (a | ~c)) + block[15] + 4264355552u; d = d << S42 | d >> 22; d += a;
            c += (a ^ (d | ~b)) + block[6] + 2734768916u; c = c << S43 | c >> 17; c += d;
            b += (d ^ (c | ~a)) + block[13] + 1309151649u; b = b << S44 | b >> 11; b += c;
            a += (c ^ (b | ~d)) + block[4] + 4149444226u; a = a << S41 | a >> 26; a += b;
            d += (b ^ (a | ~c)) + block[11] + 3174756917u; d = d << S42 | d >> 22; d += a;
            c += (a ^ (d | ~b)) + block[2] + 718787259u; c = c << S43 | c >> 17; c += d;
            b += (d ^ (c | ~a)) + block[9] + 3951481745u; b = b << S44 | b >> 11; b += c;
    
            // Adding the round output to the previous chaining words, with uint wraparound, makes
            // each block's result depend on every earlier block.
            state[0] += a;
            state[1] += b;
            state[2] += c;
            state[3] += d;
        }
    
        // Converts uint[] into a byte[] array with a length of four times the number of integer arrays
        private byte[] ToByteArray(uint[] input) {
            // Each word is written low byte first, so 0x04030201 becomes the bytes 01 02 03 04,
            // and four input words give 16 bytes.
            int length = input.Length * 4;
            var output = new byte[length];
            uint i, j;

            i = j = 0;

            while (j < length) {
                output[j++] = (byte)input[i];
                output[j++] = (byte)(input[i] >> 8);
                output[j++] = (byte)(input[i] >> 16);
                output[j++] = (byte)(input[i] >> 24);
                i++;
            }
            return output as byte[];
        }

        // Convert the byte[] array to the integer array uint[]
        private uint[] ToUInt32Array(byte[] input) {
            // Four bytes make one word, low byte first; bytes beyond a multiple of four are
            // ignored, so 64 bytes give 16 words.
            int length = input.Length / 4;
            var output = new uint[length];
            uint i = 0; 
            uint j = 0;

            while (i < length) {
                output[i] = (uint)((input[j++] & 0xff) | ((input[j++] << 8) & 0xff00) | ((input[j++] << 16) & 0xff0000)) | ((uint)(input[j++] << 24) & 0xff000000);
                i++;
            }

            return output as uint[];
        }

        #region Method for calculating hash values

        // After processing the stream with a specified size, pass more input into the object
        protected override void HashCore(byte[] input, int offset, int length) {
            // index is the number of bytes waiting in the buffer, derived from the low bit-count
            // word as bits divided by 8, modulo 64.
            var index = (int)context.offsets[0] >> 3 & 63;
            int i;

            // Update Hash's total number of bits
            ref uint count = ref context.offsets[0]; 
            // The low word grows by length times 8. If the new low word is smaller than the amount
            // added, it has wrapped and a carry goes to the high word.
            int newCount = (int)count + (length << 3);
            uint newBits = (uint)newCount;
            count = (uint)newCount;
            if ((newBits & 0xffffffff) < (uint)(length << 3)) context.offsets[1]++; 
            // length >> 29 adds the part of length times 8 that does not fit in 32 bits.
            context.offsets[1] += (uint)(length >> 29);

            // Because each input data block is 512 bits, processing proceeds using 512-bit blocks.
            // partLen is the free space left in the 64-byte buffer.
            int partLen = 64 - index;
            // When the input can fill the buffer, its first partLen bytes complete the pending
            // block, and then each further full 64 bytes is transformed straight from the input.
            // For example, with 20 bytes buffered and 200 new ones, 44 complete the block, bytes
            // 44 to 171 make two more blocks, and the last 28 go into the buffer.
            if (length >= partLen) {
                System.Array.Copy(input, offset, context.payload, index, partLen);
                Transform(context.payload);

                // One scratch block is reused for every full block so that Transform always
                // receives exactly 64 bytes.
                var block = new byte[64];

                // Every 64 bytes is processed, except the first addition.
                for (i = partLen; i + 63 < length; i += 64) {
                    System.Array.Copy(input, i + offset, block, 0, block.Length);
                    Transform(block);
                }

                index = 0; // After the first addition, the buffer is empty
            } else { // Less than 64 bytes
                // Nothing is transformed in this case; all the input is appended after the index
                // bytes already in the buffer.
                i = 0;
            }

            // Save the last bytes of the byte array to the buffer and wait
            System.Array.Copy(input, offset + i, context.payload, index, length - i);
        }

        #endregion
    }
}

namespace Asn1Codec {
    
    /// <summary>
    /// A 36-byte digest made of the MD5 value of the input followed by its SHA-1 value, produced by
    /// two inner hashers that receive the same bytes.
    /// </summary>
    internal sealed class DualHashAlgorithm : System.Security.Cryptography.HashAlgorithm {
    
        private System.Security.Cryptography.HashAlgorithm md5;
        /// <summary>
        /// sha1.Hash holds the SHA-1 instance; Initialize replaces it, together with md5.
        /// </summary>
        private AesDecryptStream.HashHolder sha1 = new AesDecryptStream.HashHolder();

        public DualHashAlgorithm() {
            // 288 bits is 128 for MD5 plus 160 for SHA-1, so HashFinal allocates 36 bytes.
            HashSizeValue = 288;

            // Initialize must run here because HashCore and HashFinal use md5 and sha1.Hash, and
            // Initialize is what creates them.
            Initialize();
        }

        #region Method for calculating hash values
        // After processing the stream with a specified size, pass more input into the object
        protected override void HashCore(byte[] input, int offset, int length) {
            if (input == null) throw new ArgumentNullException("data");

            // The output buffer and offset are the input's own, so each inner hasher reads the
            // slice and the bytes in the array stay as they are.
            md5.TransformBlock(input, offset, length, input, offset);
            sha1.Hash.TransformBlock(input, offset, length, input, offset);
        } 

        // Calculate the hash value for the data in the hash object and end the hash calculation
        protected override byte[] HashFinal() {
            var empty = new byte[0];
            // A final block of zero bytes ends each inner computation, so that each Hash property
            // then holds its result.
            md5.TransformFinalBlock(empty, 0, empty.Length);
            sha1.Hash.TransformFinalBlock(empty, 0, empty.Length);

            var data = md5.Hash;
            var stream = sha1.Hash.Hash;

            HashValue = new byte[HashSizeValue / 8];
            // MD5 fills bytes 0 to 15 and SHA-1 fills bytes 16 to 35.
            System.Array.Copy(data, 0, HashValue, 0, data.Length);
            System.Array.Copy(stream, 0, HashValue, data.Length, stream.Length);
            
            return HashValue;
        }
        #endregion

        #region ContinueMethods
        public override void Initialize() {
            md5 = new Md5Hasher();

            // The SHA-1 instance is created through CryptoConfig by name, so the implementation
            // registered under "SHA1" is the one used.
            this.sha1.Hash = (HashAlgorithm)CryptoConfig.CreateFromName("SHA1");
        }
        #endregion
    }
}
