/*
 * Computes a 128-bit MD5 digest through the HashAlgorithm pipeline. HashCore counts the input
 * bits, buffers partial 64-byte blocks in context.y and hands each full block to Transform, which
 * mixes it into the four state words. HashFinal pads the message to a multiple of 64 bytes, puts
 * the bit count at the end, and returns the state serialized little-endian by Encode. Within this
 * class only Initialize loads the starting words and clears the count and buffer, so it has to run
 * before hashing begins. dz copies the running state so a clone can be finished separately, and jA
 * exposes the live state array.
 */
namespace kwo170n {
    
    
    #pragma warning disable 1591

    internal sealed class RnT : System.Security.Cryptography.HashAlgorithm {
        
        /// <summary>
        /// The four 32-bit chaining words. Transform adds each block's result into them, and
        /// HashFinal serializes them as the 16-byte digest.
        /// </summary>
        private uint[] state;
        
        /// <summary>
        /// context.x holds the message length in bits as a 64-bit value split into a low word x[0]
        /// and a high word x[1]. context.y buffers up to 63 bytes that have not yet formed a full
        /// block.
        /// </summary>
        private Fwj.p context;

        // Constants for rotation amounts.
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
        
        /// <summary>
        /// Allocates the arrays at the sizes Transform, Encode and HashFinal expect: four state
        /// words, a two-word bit count and a 64-byte buffer. These lines leave them zeroed, and the
        /// starting words come from Initialize.
        /// </summary>
        public RnT() {
            this.context = new Fwj.p();
            this.state = new uint[4];
            this.context.x = new uint[2];
            this.context.y = new byte[64];
            // 128 bits matches the 16 bytes that HashFinal produces from four state words.
            this.HashSizeValue = 128;
            try {
                RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 9, 125);
            }
            catch (System.Exception ex) {
            }
        }
        
        /// <summary>
        /// Returns a new RnT whose state, bit count and buffer are element-by-element copies of
        /// this one's, so the clone can take more data or be finalized without touching this
        /// instance. The lengths match because both instances get their arrays from the same
        /// constructor.
        /// </summary>
        public object dz() {
            RnT clone = new RnT();
            int i = 0;
            for (; (i < this.state.Length); i = (i + 1)) {
                clone.state[i] = this.state[i];
            }
            i = 0;
            for (; (i < this.context.x.Length); i = (i + 1)) {
                clone.context.x[i] = this.context.x[i];
            }
            i = 0;
            for (; (i < this.context.y.Length); i = (i + 1)) {
                clone.context.y[i] = this.context.y[i];
            }
            return clone;
        }
        
        // Initialize the MD5 with the constants
        public override void Initialize() {
            // Clearing both count words resets the buffered length to zero, so the next HashCore
            // starts a fresh block at index 0.
            this.context.x[0] = this.context.x[1] = 0;
            this.state[0] = 0x67452301;
            this.state[1] = 0xefcdab89;
            this.state[2] = 0x98badcfe;
            this.state[3] = 0x10325476;
            for (int i = 0; (i < this.context.y.Length); i = (i + 1)) {
                this.context.y[i] = 0;
            }
        }
        
        /// <summary>
        /// Returns the state array itself, not a copy, so writes through the result change the hash
        /// being computed. After HashFinal it holds the words that Encode turned into the digest.
        /// </summary>
        public uint[] jA() {
            return this.state;
        }
        
        protected override void HashCore(byte[] input, int offset, int count) {
            int i;
            // This is the number of bytes already buffered. The bit count shifted right by 3 gives
            // bytes, and the mask by 63 gives the position inside the current block. After 70
            // bytes, x[0] is 560, 560 >> 3 is 70, and 70 & 63 is 6.
            int index = (((int)this.context.x[0] >> 3) & 63);
            // Adds this call's length in bits to the low word. If the sum wraps past 2^32 it ends
            // smaller than the amount added, which the next test detects and carries into x[1].
            this.context.x[0] = (this.context.x[0] + (uint)(count << 3));
            if ((this.context.x[0] < (uint)(count << 3))) {
                this.context.x[1] = this.context.x[1] + 1;
            }
            // count >> 29 gives the bits of count * 8 that lie above 32, so x[1] also receives the
            // part of the bit length that could not fit in the low word.
            this.context.x[1] = this.context.x[1] + (uint)(count >> 29);
            // partLength is how many bytes complete the buffered block; with 6 bytes buffered it
            // is 58.
            int partLength = (64 - index);
            // When there is enough input to finish a block, the buffered block is transformed
            // first, then each further full 64-byte block starting at input offset i. This leaves
            // i at the first byte that did not form a whole block. With 6 buffered and count 130:
            // the buffer takes 58 bytes, one block runs from i = 58, i becomes 122, 185 is not
            // below 130, and 8 bytes remain.
            if ((count >= partLength)) {
                nFj.x<System.Array, System.Array>(input, offset, this.context.y, index, partLength, 923, 971);
                this.Transform(this.context.y);
                byte[] block = new byte[64];
                for (i = partLength; ((i + 63) 
                            < count); i = (i + 64)) {
                    nFj.x<System.Array, System.Array>(input, (i + offset), block, 0, block.Length, 401, 449);
                    this.Transform(block);
                }
                // Every buffered byte has been transformed, so the leftover goes to the start of
                // the buffer.
                index = 0;
            }
            else {
                // There is not enough for a block, so all count bytes are appended after those
                // already buffered at index.
                i = 0;
            }
            // Stores the count - i trailing bytes in context.y at index. In the 130-byte example,
            // 8 bytes from input[offset + 122] land at index 0; when count - i is 0 nothing is
            // copied.
            System.Array.Copy(((System.Array)(input)), (offset + i), ((System.Array)(this.context.y)), index, (count - i));
        }
        
        protected override byte[] HashFinal() {
            // The bit count is encoded before padding because the HashCore calls below increase
            // context.x. The eight bytes come out low word first, each word little-endian.
            byte[] bits = this.Encode(this.context.x);
            uint index = ((this.context.x[0] >> 3) & 0x3Fu);
            // Pads so the length reaches 56 mod 64, leaving exactly 8 bytes for the bit count.
            // Index 10 gives 46 bytes of padding and index 60 gives 60 (ending at 120). Index 56
            // needs a full 64 bytes, because 56 - 56 would leave no room for the marker byte.
            uint padLength = (index < 56u) ? (56u - index) : (120u - index);
            byte[] padding = new byte[padLength];
            // The first pad byte carries the single 1 bit placed right after the message; the
            // remaining pad bytes stay zero.
            padding[0] = 128;
            for (int i = 1; (i < padLength); i = (i + 1)) {
                padding[i] = 0;
            }
            // Feeding the padding and then the 8 count bytes through HashCore ends exactly on a
            // block boundary. The final Transform therefore runs inside the second call, and the
            // buffer is left empty.
            this.HashCore(padding, 0, padding.Length);
            this.HashCore(bits, 0, bits.Length);
            // Encode turns the four state words into 16 bytes, each word least significant byte
            // first.
            this.HashValue = this.Encode(this.state);
            return this.HashValue;
        }
        
        /// <summary>
        /// Mixes one 64-byte block into state. The block is split into 16 little-endian words, and
        /// a, b, c, d go through 64 steps in four rounds of 16. Each step adds a nonlinear function
        /// of the other three registers, one message word and a per-step constant to a register,
        /// rotates it left, then adds the next register. The uint additions wrap modulo 2^32.
        /// </summary>
        private void Transform(byte[] block) {
            uint a = this.state[0];
            uint b = this.state[1];
            uint c = this.state[2];
            uint d = this.state[3];
            // Decode needs a full 64-byte block to yield words[0..15]; both callers pass 64-byte
            // arrays.
            uint[] words = this.Decode(block);
            // Round one uses (b & c) | (~b & d), which takes c where b is set and d elsewhere. It
            // reads words in order 0 to 15, with rotations 7, 12, 17 and 22 cycling as the target
            // register moves a, d, c, b.
            a = (((uint)((((uint)((b & c) 
                                | (~b & d))) + words[0]) 
                            + 0xD76AA478)) + a);
            // A left rotation by s is written (x << s) | (x >> (32 - s)); here 7 and 25, so bits
            // shifted out at the top re-enter at the bottom.
            a = (((uint)((a << 7) 
                        | (a >> 25))) + b);
            d = (((uint)((((uint)((a & b) 
                                | (~a & c))) + words[1]) 
                            + 0xE8C7B756)) + d);
            d = (((uint)((d << 12) 
                        | (d >> 20))) + a);
            c = (((uint)((((uint)((d & a) 
                                | (~d & b))) + words[2]) 
                            + 0x242070DB)) + c);
            c = (((uint)((c << 17) 
                        | (c >> 15))) + d);
            b = (((uint)((((uint)((c & d) 
                                | (~c & a))) + words[3]) 
                            + 0xC1BDCEEE)) + b);
            b = (((uint)((b << 22) 
                        | (b >> 10))) + c);
            a = (((uint)((((uint)((b & c) 
                                | (~b & d))) + words[4]) 
                            + 0xF57C0FAF)) + a);
            a = (((uint)((a << 7) 
                        | (a >> 25))) + b);
            d = (((uint)((((uint)((a & b) 
                                | (~a & c))) + words[5]) 
                            + 0x4787C62A)) + d);
            d = (((uint)((d << 12) 
                        | (d >> 20))) + a);
            c = (((uint)((((uint)((d & a) 
                                | (~d & b))) + words[6]) 
                            + 0xA8304613)) + c);
            c = (((uint)((c << 17) 
                        | (c >> 15))) + d);
            b = (((uint)((((uint)((c & d) 
                                | (~c & a))) + words[7]) 
                            + 0xFD469501)) + b);
            b = (((uint)((b << 22) 
                        | (b >> 10))) + c);
            a = (((uint)((((uint)((b & c) 
                                | (~b & d))) + words[8]) 
                            + 0x698098D8)) + a);
            a = (((uint)((a << 7) 
                        | (a >> 25))) + b);
            d = (((uint)((((uint)((a & b) 
                                | (~a & c))) + words[9]) 
                            + 0x8B44F7AF)) + d);
            d = (((uint)((d << 12) 
                        | (d >> 20))) + a);
            c = (((uint)((((uint)((d & a) 
                                | (~d & b))) + words[10]) 
                            + 0xFFFF5BB1)) + c);
            c = (((uint)((c << 17) 
                        | (c >> 15))) + d);
            b = (((uint)((((uint)((c & d) 
                                | (~c & a))) + words[11]) 
                            + 0x895CD7BE)) + b);
            b = (((uint)((b << 22) 
                        | (b >> 10))) + c);
            a = (((uint)((((uint)((b & c) 
                                | (~b & d))) + words[12]) 
                            + 0x6B901122)) + a);
            a = (((uint)((a << 7) 
                        | (a >> 25))) + b);
            d = (((uint)((((uint)((a & b) 
                                | (~a & c))) + words[13]) 
                            + 0xFD987193)) + d);
            d = (((uint)((d << 12) 
                        | (d >> 20))) + a);
            c = (((uint)((((uint)((d & a) 
                                | (~d & b))) + words[14]) 
                            + 0xA679438E)) + c);
            c = (((uint)((c << 17) 
                        | (c >> 15))) + d);
            b = (((uint)((((uint)((c & d) 
                                | (~c & a))) + words[15]) 
                            + 0x49B40821)) + b);
            b = (((uint)((b << 22) 
                        | (b >> 10))) + c);
            // Round two uses (b & d) | (c & ~d). It takes the word at (1 + 5k) mod 16 for step k
            // (1, 6, 11, 0, ...) and rotates by 5, 9, 14 and 20.
            a = (((uint)((((uint)((b & d) 
                                | (c & ~d))) + words[1]) 
                            + 0xF61E2562)) + a);
            a = (((uint)((a << 5) 
                        | (a >> 27))) + b);
            d = (((uint)((((uint)((a & c) 
                                | (b & ~c))) + words[6]) 
                            + 0xC040B340)) + d);
            d = (((uint)((d << 9) 
                        | (d >> 23))) + a);
            c = (((uint)((((uint)((d & b) 
                                | (a & ~b))) + words[11]) 
                            + 0x265E5A51)) + c);
            c = (((uint)((c << 14) 
                        | (c >> 18))) + d);
            b = (((uint)((((uint)((c & a) 
                                | (d & ~a))) + words[0]) 
                            + 0xE9B6C7AA)) + b);
            b = (((uint)((b << 20) 
                        | (b >> 12))) + c);
            a = (((uint)((((uint)((b & d) 
                                | (c & ~d))) + words[5]) 
                            + 0xD62F105D)) + a);
            a = (((uint)((a << 5) 
                        | (a >> 27))) + b);
            d = (((uint)((((uint)((a & c) 
                                | (b & ~c))) + words[10]) 
                            + 0x02441453)) + d);
            d = (((uint)((d << 9) 
                        | (d >> 23))) + a);
            c = (((uint)((((uint)((d & b) 
                                | (a & ~b))) + words[15]) 
                            + 0xD8A1E681)) + c);
            c = (((uint)((c << 14) 
                        | (c >> 18))) + d);
            b = (((uint)((((uint)((c & a) 
                                | (d & ~a))) + words[4]) 
                            + 0xE7D3FBC8)) + b);
            b = (((uint)((b << 20) 
                        | (b >> 12))) + c);
            a = (((uint)((((uint)((b & d) 
                                | (c & ~d))) + words[9]) 
                            + 0x21E1CDE6)) + a);
            a = (((uint)((a << 5) 
                        | (a >> 27))) + b);
            d = (((uint)((((uint)((a & c) 
                                | (b & ~c))) + words[14]) 
                            + 0xC33707D6)) + d);
            d = (((uint)((d << 9) 
                        | (d >> 23))) + a);
            c = (((uint)((((uint)((d & b) 
                                | (a & ~b))) + words[3]) 
                            + 0xF4D50D87)) + c);
            c = (((uint)((c << 14) 
                        | (c >> 18))) + d);
            b = (((uint)((((uint)((c & a) 
                                | (d & ~a))) + words[8]) 
                            + 0x455A14ED)) + b);
            b = (((uint)((b << 20) 
                        | (b >> 12))) + c);
            a = (((uint)((((uint)((b & d) 
                                | (c & ~d))) + words[13]) 
                            + 0xA9E3E905)) + a);
            a = (((uint)((a << 5) 
                        | (a >> 27))) + b);
            d = (((uint)((((uint)((a & c) 
                                | (b & ~c))) + words[2]) 
                            + 0xFCEFA3F8)) + d);
            d = (((uint)((d << 9) 
                        | (d >> 23))) + a);
            c = (((uint)((((uint)((d & b) 
                                | (a & ~b))) + words[7]) 
                            + 0x676F02D9)) + c);
            c = (((uint)((c << 14) 
                        | (c >> 18))) + d);
            b = (((uint)((((uint)((c & a) 
                                | (d & ~a))) + words[12]) 
                            + 0x8D2A4C8A)) + b);
            b = (((uint)((b << 20) 
                        | (b >> 12))) + c);
            // Round three uses b ^ c ^ d, with words at (5 + 3k) mod 16 (5, 8, 11, 14, ...) and
            // rotations 4, 11, 16 and 23.
            a = (((uint)((((uint)((b ^ c) 
                                ^ d)) + words[5]) 
                            + 0xFFFA3942)) + a);
            a = (((uint)((a << 4) 
                        | (a >> 28))) + b);
            d = (((uint)((((uint)((a ^ b) 
                                ^ c)) + words[8]) 
                            + 0x8771F681)) + d);
            d = (((uint)((d << 11) 
                        | (d >> 21))) + a);
            c = (((uint)((((uint)((d ^ a) 
                                ^ b)) + words[11]) 
                            + 0x6D9D6122)) + c);
            c = (((uint)((c << 16) 
                        | (c >> 16))) + d);
            b = (((uint)((((uint)((c ^ d) 
                                ^ a)) + words[14]) 
                            + 0xFDE5380C)) + b);
            b = (((uint)((b << 23) 
                        | (b >> 9))) + c);
            a = (((uint)((((uint)((b ^ c) 
                                ^ d)) + words[1]) 
                            + 0xA4BEEA44)) + a);
            a = (((uint)((a << 4) 
                        | (a >> 28))) + b);
            d = (((uint)((((uint)((a ^ b) 
                                ^ c)) + words[4]) 
                            + 0x4BDECFA9)) + d);
            d = (((uint)((d << 11) 
                        | (d >> 21))) + a);
            c = (((uint)((((uint)((d ^ a) 
                                ^ b)) + words[7]) 
                            + 0xF6BB4B60)) + c);
            c = (((uint)((c << 16) 
                        | (c >> 16))) + d);
            b = (((uint)((((uint)((c ^ d) 
                                ^ a)) + words[10]) 
                            + 0xBEBFBC70)) + b);
            b = (((uint)((b << 23) 
                        | (b >> 9))) + c);
            a = (((uint)((((uint)((b ^ c) 
                                ^ d)) + words[13]) 
                            + 0x289B7EC6)) + a);
            a = (((uint)((a << 4) 
                        | (a >> 28))) + b);
            d = (((uint)((((uint)((a ^ b) 
                                ^ c)) + words[0]) 
                            + 0xEAA127FA)) + d);
            d = (((uint)((d << 11) 
                        | (d >> 21))) + a);
            c = (((uint)((((uint)((d ^ a) 
                                ^ b)) + words[3]) 
                            + 0xD4EF3085)) + c);
            c = (((uint)((c << 16) 
                        | (c >> 16))) + d);
            b = (((uint)((((uint)((c ^ d) 
                                ^ a)) + words[6]) 
                            + 0x04881D05)) + b);
            b = (((uint)((b << 23) 
                        | (b >> 9))) + c);
            a = (((uint)((((uint)((b ^ c) 
                                ^ d)) + words[9]) 
                            + 0xD9D4D039)) + a);
            a = (((uint)((a << 4) 
                        | (a >> 28))) + b);
            d = (((uint)((((uint)((a ^ b) 
                                ^ c)) + words[12]) 
                            + 0xE6DB99E5)) + d);
            d = (((uint)((d << 11) 
                        | (d >> 21))) + a);
            c = (((uint)((((uint)((d ^ a) 
                                ^ b)) + words[15]) 
                            + 0x1FA27CF8)) + c);
            c = (((uint)((c << 16) 
                        | (c >> 16))) + d);
            b = (((uint)((((uint)((c ^ d) 
                                ^ a)) + words[2]) 
                            + 0xC4AC5665)) + b);
            b = (((uint)((b << 23) 
                        | (b >> 9))) + c);
            // Round four uses c ^ (b | ~d), with words at 7k mod 16 (0, 7, 14, 5, ...) and
            // rotations 6, 10, 15 and 21.
            a = (((uint)((((uint)((c ^ (b | ~d))) + words[0]) 
                            + 0xF4292244))) + a);
            a = (((uint)((a << 6) 
                        | (a >> 26))) + b);
            d = (((uint)((((uint)((b ^ (a | ~c))) + words[7]) 
                            + 0x432AFF97))) + d);
            d = (((uint)((d << 10) 
                        | (d >> 22))) + a);
            c = (((uint)((((uint)((a ^ (d | ~b))) + words[14]) 
                            + 0xAB9423A7))) + c);
            c = (((uint)((c << 15) 
                        | (c >> 17))) + d);
            b = (((uint)((((uint)((d ^ (c | ~a))) + words[5]) 
                            + 0xFC93A039))) + b);
            b = (((uint)((b << 21) 
                        | (b >> 11))) + c);
            a = (((uint)((((uint)((c ^ (b | ~d))) + words[12]) 
                            + 0x655B59C3))) + a);
            a = (((uint)((a << 6) 
                        | (a >> 26))) + b);
            d = (((uint)((((uint)((b ^ (a | ~c))) + words[3]) 
                            + 0x8F0CCC92))) + d);
            d = (((uint)((d << 10) 
                        | (d >> 22))) + a);
            c = (((uint)((((uint)((a ^ (d | ~b))) + words[10]) 
                            + 0xFFEFF47D))) + c);
            c = (((uint)((c << 15) 
                        | (c >> 17))) + d);
            b = (((uint)((((uint)((d ^ (c | ~a))) + words[1]) 
                            + 0x85845DD1))) + b);
            b = (((uint)((b << 21) 
                        | (b >> 11))) + c);
            a = (((uint)((((uint)((c ^ (b | ~d))) + words[8]) 
                            + 0x6FA87E4F))) + a);
            a = (((uint)((a << 6) 
                        | (a >> 26))) + b);
            d = (((uint)((((uint)((b ^ (a | ~c))) + words[15]) 
                            + 0xFE2CE6E0))) + d);
            d = (((uint)((d << 10) 
                        | (d >> 22))) + a);
            c = (((uint)((((uint)((a ^ (d | ~b))) + words[6]) 
                            + 0xA3014314))) + c);
            c = (((uint)((c << 15) 
                        | (c >> 17))) + d);
            b = (((uint)((((uint)((d ^ (c | ~a))) + words[13]) 
                            + 0x4E0811A1))) + b);
            b = (((uint)((b << 21) 
                        | (b >> 11))) + c);
            a = (((uint)((((uint)((c ^ (b | ~d))) + words[4]) 
                            + 0xF7537E82))) + a);
            a = (((uint)((a << 6) 
                        | (a >> 26))) + b);
            d = (((uint)((((uint)((b ^ (a | ~c))) + words[11]) 
                            + 0xBD3AF235))) + d);
            d = (((uint)((d << 10) 
                        | (d >> 22))) + a);
            c = (((uint)((((uint)((a ^ (d | ~b))) + words[2]) 
                            + 0x2AD7D2BB))) + c);
            c = (((uint)((c << 15) 
                        | (c >> 17))) + d);
            b = (((uint)((((uint)((d ^ (c | ~a))) + words[9]) 
                            + 0xEB86D391))) + b);
            b = (((uint)((b << 21) 
                        | (b >> 11))) + c);
            // Adding the round output to the incoming state, rather than replacing it, chains the
            // blocks together. Without it, each block's result would not depend on the earlier
            // data.
            this.state[0] = (this.state[0] + a);
            this.state[1] = (this.state[1] + b);
            this.state[2] = (this.state[2] + c);
            this.state[3] = (this.state[3] + d);
        }
        
        /// <summary>
        /// Serializes each word low byte first, four bytes per word, so 0x67452301 becomes 01 23 45
        /// 67. The loop runs until output is full, so i ends at exactly input.Length.
        /// </summary>
        private byte[] Encode(uint[] input) {
            byte[] output = new byte[(input.Length * 4)];
            uint i = 0;
            uint j = 0;
            for (; (j < output.Length); i = (i + 1)) {
                output[j++] = ((byte)(input[i]));
                output[j++] = ((byte)((input[i] >> 8)));
                output[j++] = ((byte)((input[i] >> 16)));
                output[j++] = ((byte)((input[i] >> 24)));
            }
            return output;
        }
        
        /// <summary>
        /// Inverse of Encode: each group of four bytes becomes one word, first byte lowest, so 01
        /// 23 45 67 reads as 0x67452301. input.Length / 4 rounds down, so trailing bytes past a
        /// multiple of four are ignored.
        /// </summary>
        private uint[] Decode(byte[] input) {
            int count = (input.Length / 4);
            uint[] output = new uint[count];
            uint i = 0;
            uint j = 0;
            for (; (i < count); i = (i + 1)) {
                output[i] = (uint)((input[j++] 
                            | ((input[j++] << 8) 
                            | ((input[j++] << 16) 
                            | (input[j++] << 24)))));
            }
            return output;
        }
    }
}
