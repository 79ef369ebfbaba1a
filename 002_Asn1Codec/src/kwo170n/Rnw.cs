/*
 * Runs a ChaCha-style stream cipher that XORs data in place with keystream. J loads the constant
 * words, a 32-byte key, a block counter and an 8- or 12-byte nonce into the 16-word state. Block
 * runs 20 rounds and adds the input words back to emit 64 keystream bytes. v walks the data,
 * making a new block at each 64-byte boundary and incrementing state[12]. position carries the
 * offset within the current block across calls, so data split over several calls is processed as
 * one stream, and the same call both encrypts and decrypts.
 */
namespace kwo170n {
    
    
    #pragma warning disable 1591

    internal sealed class Rnw {
        
        public const int y = 16;
        
        private const int Rounds = 20;
        
        /// <summary>
        /// The 16 input words. state[12] is the block counter that v increments after each block.
        /// </summary>
        private uint[] state;
        
        /// <summary>
        /// The offset into the current 64-byte keystream block. A value of 0 makes the next byte
        /// start a new block.
        /// </summary>
        private int position;
        
        private nYY.x context;
        
        public Rnw() {
            this.context = new nYY.x();
            this.state = new uint[y];
            System.Array working = new uint[y];
            this.context.djp = ((object)working as uint[]);
            this.context.y = new byte[64];
            this.position = 0;
            this.context.k = 0;
            this.v();
        }
        
        /// <summary>
        /// Zeroes state, the working words, the keystream and position, which leaves no key loaded.
        /// P with a key and nonce has to follow before any data is processed.
        /// </summary>
        public void v() {
            int i = 0;
            for (; (i < y); i = (i + 1)) {
                this.state[i] = this.context.djp[i] = 0;
            }
            i = 0;
            for (; (i < 64); i = (i + 1)) {
                this.context.y[i] = 0;
            }
            this.position = 0;
            this.context.k = 0;
        }
        
        /// <summary>
        /// key must supply at least 32 bytes, since J reads offsets 0 to 31.
        /// </summary>
        public void P(byte[] key, byte[] nonce, long counter) {
            J(this.state, key, nonce, counter);
        }
        
        /// <summary>
        /// f and the one-argument P do the same work: XOR data in place and advance position. With
        /// position 60 and 10 bytes, the last 4 bytes of the current block are used and a new block
        /// covers the rest, so position becomes 70 % 64 = 6.
        /// </summary>
        public void f(byte[] data) {
            v(data, this.state, this.context.djp, this.context.y, this.position);
            this.position = (this.position + data.Length);
            this.position = (this.position % 64);
        }
        
        public void P(byte[] data) {
            v(data, this.state, this.context.djp, this.context.y, this.position);
            this.position = (this.position + data.Length);
            this.position = (this.position % 64);
        }
        
        /// <summary>
        /// Returns the counter last set through D, or 0 after v. It does not follow the increments
        /// v makes to state[12].
        /// </summary>
        public ulong O() {
            ulong counter = this.context.k;
            return counter;
        }
        
        /// <summary>
        /// Always sets the low counter word, and sets state[13] only when the high half is nonzero.
        /// D(5) leaves state[13] as it was (a nonce word under the 12-byte layout), while
        /// D(0x2_00000001) writes 1 and 2. The result is always 0.
        /// </summary>
        public int D(ulong counter) {
            uint high = ((uint)((counter >> 32)));
            uint low = ((uint)(counter));
            int result;
            bool wide = ((counter > 0) 
                        && (high != 0));
            if (wide) {
                this.state[12] = low;
                this.state[13] = high;
            }
            else {
                this.state[12] = low;
            }
            this.context.k = counter;
            result = 0;
            return result;
        }
        
        /// <summary>
        /// Each pass of the loop does a column round (quarter-rounds on words 0/4/8/12 through
        /// 3/7/11/15) and a diagonal round (0/5/10/15, 1/6/11/12, 2/7/8/13, 3/4/9/14), so rounds =
        /// 20 gives 10 passes. A quarter-round adds, XORs and rotates by 16, 12, 8 and 7. Afterward
        /// each x[i] + input[i] is written little-endian to output at i * 4.
        /// </summary>
        private static void Block(int rounds, uint[] input, uint[] x, byte[] output) {
            nFj.x<System.Array, System.Array>(input, 0, x, 0, 16, 119, 39);
            int i = rounds;
            for (; (i > 0); i = (i - 2)) {
                x[0] = (x[0] + x[4]);
                x[12] = RotateLeft((x[12] ^ x[0]), 16);
                x[8] = (x[8] + x[12]);
                x[4] = RotateLeft((x[4] ^ x[8]), 12);
                x[0] = (x[0] + x[4]);
                x[12] = RotateLeft((x[12] ^ x[0]), 8);
                x[8] = (x[8] + x[12]);
                x[4] = RotateLeft((x[4] ^ x[8]), 7);
                x[1] = (x[1] + x[5]);
                x[13] = RotateLeft((x[13] ^ x[1]), 16);
                x[9] = (x[9] + x[13]);
                x[5] = RotateLeft((x[5] ^ x[9]), 12);
                x[1] = (x[1] + x[5]);
                x[13] = RotateLeft((x[13] ^ x[1]), 8);
                x[9] = (x[9] + x[13]);
                x[5] = RotateLeft((x[5] ^ x[9]), 7);
                x[2] = (x[2] + x[6]);
                x[14] = RotateLeft((x[14] ^ x[2]), 16);
                x[10] = (x[10] + x[14]);
                x[6] = RotateLeft((x[6] ^ x[10]), 12);
                x[2] = (x[2] + x[6]);
                x[14] = RotateLeft((x[14] ^ x[2]), 8);
                x[10] = (x[10] + x[14]);
                x[6] = RotateLeft((x[6] ^ x[10]), 7);
                x[3] = (x[3] + x[7]);
                x[15] = RotateLeft((x[15] ^ x[3]), 16);
                x[11] = (x[11] + x[15]);
                x[7] = RotateLeft((x[7] ^ x[11]), 12);
                x[3] = (x[3] + x[7]);
                x[15] = RotateLeft((x[15] ^ x[3]), 8);
                x[11] = (x[11] + x[15]);
                x[7] = RotateLeft((x[7] ^ x[11]), 7);
                x[0] = (x[0] + x[5]);
                x[15] = RotateLeft((x[15] ^ x[0]), 16);
                x[10] = (x[10] + x[15]);
                x[5] = RotateLeft((x[5] ^ x[10]), 12);
                x[0] = (x[0] + x[5]);
                x[15] = RotateLeft((x[15] ^ x[0]), 8);
                x[10] = (x[10] + x[15]);
                x[5] = RotateLeft((x[5] ^ x[10]), 7);
                x[1] = (x[1] + x[6]);
                x[12] = RotateLeft((x[12] ^ x[1]), 16);
                x[11] = (x[11] + x[12]);
                x[6] = RotateLeft((x[6] ^ x[11]), 12);
                x[1] = (x[1] + x[6]);
                x[12] = RotateLeft((x[12] ^ x[1]), 8);
                x[11] = (x[11] + x[12]);
                x[6] = RotateLeft((x[6] ^ x[11]), 7);
                x[2] = (x[2] + x[7]);
                x[13] = RotateLeft((x[13] ^ x[2]), 16);
                x[8] = (x[8] + x[13]);
                x[7] = RotateLeft((x[7] ^ x[8]), 12);
                x[2] = (x[2] + x[7]);
                x[13] = RotateLeft((x[13] ^ x[2]), 8);
                x[8] = (x[8] + x[13]);
                x[7] = RotateLeft((x[7] ^ x[8]), 7);
                x[3] = (x[3] + x[4]);
                x[14] = RotateLeft((x[14] ^ x[3]), 16);
                x[9] = (x[9] + x[14]);
                x[4] = RotateLeft((x[4] ^ x[9]), 12);
                x[3] = (x[3] + x[4]);
                x[14] = RotateLeft((x[14] ^ x[3]), 8);
                x[9] = (x[9] + x[14]);
                x[4] = RotateLeft((x[4] ^ x[9]), 7);
            }
            i = 0;
            for (; (i < 16); i = (i + 1)) {
                u((x[i] + input[i]), output, (i * 4));
            }
        }
        
        /// <summary>
        /// Reads four bytes little-endian: bytes 01 02 03 04 give 0x04030201.
        /// </summary>
        private static uint ReadUInt32(byte[] buffer, int offset) {
            uint value = ((uint)((buffer[offset] 
                            | ((buffer[(offset + 1)] << 8) 
                            | ((buffer[(offset + 2)] << 16) 
                            | (buffer[(offset + 3)] << 24))))));
            return value;
        }
        
        public static void u(uint value, byte[] buffer, int offset) {
            buffer[offset++] = ((byte)(value));
            buffer[offset++] = ((byte)((value >> 8)));
            buffer[offset++] = ((byte)((value >> 16)));
            buffer[offset++] = ((byte)((value >> 24)));
        }
        
        /// <summary>
        /// For a uint, C# uses only the low 5 bits of a shift count, so value &gt;&gt; -count
        /// shifts by 32 - count. For count 7, -7 &amp; 31 = 25.
        /// </summary>
        private static uint RotateLeft(uint value, int count) {
            uint result = ((uint)((value << count) 
                        | (value >> -count)));
            return result;
        }
        
        /// <summary>
        /// With a 12-byte nonce, state[12] holds only the low 32 bits of counter; with an 8-byte
        /// nonce, state[12] and state[13] hold its low and high halves. Any other nonce length
        /// leaves state[12..15] untouched. Counter 0x1_00000002 gives state[12] = 2, and state[13]
        /// = 1 only in the 8-byte layout.
        /// </summary>
        public static void J(uint[] state, byte[] key, byte[] nonce, long counter) {
            nFj.x<System.Array, System.Array>(Sigma, 0, state, 0, 4, 459, 411);
            state[4] = ReadUInt32(key, 0);
            state[5] = ReadUInt32(key, 4);
            state[6] = ReadUInt32(key, 8);
            state[7] = ReadUInt32(key, 12);
            state[8] = ReadUInt32(key, 16);
            state[9] = ReadUInt32(key, 20);
            state[10] = ReadUInt32(key, 24);
            state[11] = ReadUInt32(key, 28);
            bool matches = (nonce.Length == 12);
            if (matches) {
                state[12] = ((uint)(counter));
                state[13] = ReadUInt32(nonce, 0);
                state[14] = ReadUInt32(nonce, 4);
                state[15] = ReadUInt32(nonce, 8);
            }
            else {
                matches = (nonce.Length == 8);
                if (matches) {
                    state[12] = ((uint)(counter));
                    state[13] = ((uint)((counter >> 32)));
                    state[14] = ReadUInt32(nonce, 0);
                    state[15] = ReadUInt32(nonce, 4);
                }
            }
        }
        
        /// <summary>
        /// A block is produced only when the byte index lands on a block boundary, so a call that
        /// starts mid-block first uses keystream left over from the previous call. The block uses
        /// the counter value before the increment. A counter that wraps to 0 throws rather than
        /// reusing keystream, and nothing is carried into state[13].
        /// </summary>
        internal static void v(byte[] data, uint[] state, uint[] working, byte[] keyStream, int position) {
            int index;
            int i = 0;
            for (; (i < data.Length); i = (i + 1)) {
                index = ((i + position) 
                            % 64);
                bool atBlockStart = (index == 0);
                if (atBlockStart) {
                    Block(Rounds, state, working, keyStream);
                    ref uint blockCounter = ref state[12];
                    atBlockStart = ((blockCounter = (blockCounter + 1)) != 0);
                    if (!atBlockStart) {
                        throw new System.Security.Cryptography.CryptographicException("The ChaCha counter overflow.");
                    }
                }
                data[i] = ((byte)((keyStream[index] ^ data[i])));
            }
        }
        
        /// <summary>
        /// The four fixed words J places in state[0..3].
        /// </summary>
        private static uint[] Sigma = new uint[] {
                1634760805u,
                857760878u,
                2036477234u,
                1797285236u};
    }
}
