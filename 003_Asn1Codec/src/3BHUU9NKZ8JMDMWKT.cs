/*
 * Computes a 128-bit MD4-style digest as a HashAlgorithm subclass, and also holds a few small
 * helpers. Input passes through HashCore, which packs bytes into a 64-byte buffer and runs
 * TransformBlock each time the buffer fills. HashFinal pads the tail, appends the bit length and
 * runs the last blocks. All three methods share the fields state, buffer, bufferLength and
 * byteCount. Initialize must set these before the first HashCore, because HashFinal zeroes state.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Abstract base that only declares Transform(data, count); no subclass appears here.
    /// </summary>
    internal abstract class KeyDerivationBase
    {
        public abstract byte[] Transform(byte[] data, int count);

        protected KeyDerivationBase() { }

        /// <summary>
        /// LayoutKind.Auto lets the runtime order and pack these fields as it chooses, so the
        /// struct must not be passed to native code that expects a fixed layout.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ParseState
        {
            internal IAddressSink Link;
            internal string Label;
            internal string Text;
            internal bool IsMarked;
            internal int Position;
            internal char Delimiter;
        }

        /// <summary>
        /// Returns TextReader.Read's result, the number of chars actually read: it can be fewer
        /// than count, and it is 0 at end of input. key and check do not change the result.
        /// </summary>
        internal static int ReadBlock<T>(T reader, char[] buffer, int index, int count, int key, char check) where T : TextReader
        {
            return reader.Read(buffer, index, count);
        }
    }

    internal sealed class TemplateFormatter : HashAlgorithm
    {
        /// <summary>
        /// Each left and right pair sums to 32 (for example 3 and 29), the two shift amounts that
        /// make a 32-bit rotation.
        /// </summary>
        private const int S11 = 3;
        private const int S12 = 7;
        private const int S13 = 11;
        private const int S14 = 19;
        private const int S11Right = 29;
        private const int S12Right = 25;
        private const int S13Right = 21;
        private const int S14Right = 13;
        private const int S21 = 3;
        private const int S22 = 5;
        private const int S23 = 9;
        private const int S24 = 13;
        private const int S21Right = 29;
        private const int S22Right = 27;
        private const int S23Right = 23;
        private const int S24Right = 19;
        private const int S31 = 3;
        private const int S32 = 9;
        private const int S33 = 11;
        private const int S34 = 15;
        private const int S31Right = 29;
        private const int S32Right = 23;
        private const int S33Right = 21;
        private const int S34Right = 17;

        /// <summary>
        /// state holds the four chaining words, buffer holds the unprocessed tail of the input, and
        /// block holds those 64 bytes as 16 words.
        /// </summary>
        private uint[] state = new uint[4];
        private byte[] buffer = new byte[64];
        private uint[] block = new uint[16];

        /// <summary>
        /// bufferLength counts the pending bytes in buffer, from 0 up to 64. byteCount counts every
        /// byte hashed so far and becomes a bit count in HashFinal.
        /// </summary>
        private int bufferLength = 0;
        private long byteCount = 0L;

        public TemplateFormatter()
        {
            // 128 bits matches the 16-byte array that HashFinal returns.
            HashSizeValue = 128;
            HashInitializer.InitializeHash<HashAlgorithm>(this, 818, 846);
        }

        public override void Initialize()
        {
            bufferLength = 0;
            // Set from bufferLength after that is zeroed, so both counters start at 0.
            byteCount = bufferLength;
            // These are the standard MD4 start words, 0x67452301, 0xEFCDAB89, 0x98BADCFE and
            // 0x10325476, written in decimal.
            state[0] = 1732584193;
            state[1] = 4023233417u;
            state[2] = 2562383102u;
            state[3] = 271733878u;
        }

        protected override void HashCore(byte[] b, int off, int len)
        {
            while (len > 0)
            {
                // cn is the count of bytes taken on this pass. The loop needs cn to stay within 64
                // - bufferLength, because a block runs only when bufferLength equals 64 exactly.
                int cn = ClampHelper.d(len, 64 - bufferLength, '\u0119', 304);
                ServerEventForwarder.o<Array, Array>(b, off, buffer, bufferLength, cn, 260, '\u0153');

                len -= cn;
                off += cn;
                byteCount += cn;
                bufferLength += cn;

                // TransformBlock sets bufferLength back to 0, so the next pass fills a fresh
                // block.
                if (bufferLength == 64)
                    TransformBlock();
            }
        }

        protected override byte[] HashFinal()
        {
            // Adds the single 1 bit that starts the padding. For empty input this gives buffer[0]
            // = 0x80, then zeros to 56, then a length of 0: one block in all.
            buffer[bufferLength++] = 0x80;

            // The 8-byte length needs bytes 56 to 63. With 60 bytes pending, the marker makes 61,
            // so this block is zero-filled and run, and the length goes into a second, all-zero
            // block.
            if (bufferLength > 56)
            {
                while (bufferLength < 64)
                    buffer[bufferLength++] = 0;

                TransformBlock();
            }

            while (bufferLength < 56)
                buffer[bufferLength++] = 0;

            // Changes the byte count to a bit count. Inputs above 2^60 bytes overflow the long.
            byteCount = byteCount * 8;

            // Runs exactly twice, from 56 to 60 and then to 64. It writes the low 32 bits and then
            // the high 32 bits of the bit count, least significant byte first.
            while (bufferLength < 64)
            {
                buffer[bufferLength++] = (byte)((byteCount >>  0) & 0xff);
                buffer[bufferLength++] = (byte)((byteCount >>  8) & 0xff);
                buffer[bufferLength++] = (byte)((byteCount >> 16) & 0xff);
                buffer[bufferLength++] = (byte)((byteCount >> 24) & 0xff);
                byteCount >>= 32;
            }

            TransformBlock();
            (HashValue) = new byte[16];

            int ch = 0, j = 0;

            // Writes each state word little-endian and then zeroes it. Hashing more data therefore
            // needs Initialize to run first.
            while (ch < 4)
            {
                HashValue[j++] = (byte)((state[ch] >>  0) & 0xff);
                HashValue[j++] = (byte)((state[ch] >>  8) & 0xff);
                HashValue[j++] = (byte)((state[ch] >> 16) & 0xff);
                HashValue[j++] = (byte)((state[ch] >> 24) & 0xff);
                state[ch] = 0;
                ch++;
            }

            return (HashValue);
        }

        // Do inner cycle of hash computation
        private void TransformBlock()
        {
            // Copies the chaining words into working variables, then runs three rounds of 16
            // steps. Each step adds a boolean function of the other three variables, one message
            // word and a round constant, then rotates left. The results are added back into state
            // afterwards.
            uint a = state[0], b = state[1], c = state[2], d = state[3];

            int n = 0, o = 0;

            while (n < 16)
            {
                // Builds each word little-endian. For example, bytes 01 02 03 04 give 0x04030201.
                block[n] = (uint)(buffer[o++] & 0xff | ((buffer[o++] << 8) & 0xff00) |
                                      ((buffer[o++] << 16) & 0xff0000) | ((buffer[o++] << 24) & 0xff000000)); n++;
            }

                // Round 1
                a += (b & c | (~b) & d) + (block[0]);
                // A left rotation by 3. It works because a is a uint, so >> shifts in zeros.
                a = (a << 3) | (a >> 29);
                d += (a & b | (~a) & c) + (block[1]);
                d = (d << 7) | (d >> 25);
                c += (d & a | (~d) & b) + (block[2]);
                c = (c << 11) | (c >> 21);
                b += (c & d | (~c) & a) + (block[3]);
                b = (b << 19) | (b >> 13);
                a += (b & c | (~b) & d) + (block[4]);
                a = (a << 3) | (a >> 29);
                d += (a & b | (~a) & c) + (block[5]);
                d = (d << 7) | (d >> 25);
                c += (d & a | (~d) & b) + (block[6]);
                c = (c << 11) | (c >> 21);
                b += (c & d | (~c) & a) + (block[7]);
                b = (b << 19) | (b >> 13);
                a += (b & c | (~b) & d) + (block[8]);
                a = (a << 3) | (a >> 29);
                d += (a & b | (~a) & c) + (block[9]);
                d = (d << 7) | (d >> 25);
                c += (d & a | (~d) & b) + (block[10]);
                c = (c << 11) | (c >> 21);
                b += (c & d | (~c) & a) + (block[11]);
                b = (b << 19) | (b >> 13);
                a += (b & c | (~b) & d) + (block[12]);
                a = (a << 3) | (a >> 29);
                d += (a & b | (~a) & c) + (block[13]);
                d = (d << 7) | (d >> 25);
                c += (d & a | (~d) & b) + (block[14]);
                c = (c << 11) | (c >> 21);
                b += (c & d | (~c) & a) + (block[15]);
                b = (b << 19) | (b >> 13);

                // Round 2
                a += ((b & (c | d)) | (c & d)) + (block[0]) + (uint)1518500249;
                a = (a << 3) | (a >> 29);
                // Round 2 takes the message words by column (0, 4, 8, 12, 1, 5, ...). It uses the
                // majority function, which gives each bit the value that at least two of its
                // inputs share, and adds 0x5A827999.
                d += ((a & (b | c)) | (b & c)) + (block[4]) + (uint)1518500249;
                d = (d << 5) | (d >> 27);
                c += ((d & (a | b)) | (a & b)) + (block[8]) + (uint)1518500249;
                c = (c << 9) | (c >> 23);
                b += ((c & (d | a)) | (d & a)) + (block[12]) + (uint)1518500249;
                b = (b << 13) | (b >> 19);
                a += ((b & (c | d)) | (c & d)) + (block[1]) + (uint)1518500249;
                a = (a << 3) | (a >> 29);
                d += ((a & (b | c)) | (b & c)) + (block[5]) + (uint)1518500249;
                d = (d << 5) | (d >> 27);
                c += ((d & (a | b)) | (a & b)) + (block[9]) + (uint)1518500249;
                c = (c << 9) | (c >> 23);
                b += ((c & (d | a)) | (d & a)) + (block[13]) + (uint)1518500249;
                b = (b << 13) | (b >> 19);
                a += ((b & (c | d)) | (c & d)) + (block[2]) + (uint)1518500249;
                a = (a << 3) | (a >> 29);
                d += ((a & (b | c)) | (b & c)) + (block[6]) + (uint)1518500249;
                d = (d << 5) | (d >> 27);
                c += ((d & (a | b)) | (a & b)) + (block[10]) + (uint)1518500249;
                c = (c << 9) | (c >> 23);
                b += ((c & (d | a)) | (d & a)) + (block[14]) + (uint)1518500249;
                b = (b << 13) | (b >> 19);
                a += ((b & (c | d)) | (c & d)) + (block[3]) + (uint)1518500249;
                a = (a << 3) | (a >> 29);
                d += ((a & (b | c)) | (b & c)) + (block[7]) + (uint)1518500249;
                d = (d << 5) | (d >> 27);
                c += ((d & (a | b)) | (a & b)) + (block[11]) + (uint)1518500249;
                c = (c << 9) | (c >> 23);
                b += ((c & (d | a)) | (d & a)) + (block[15]) + (uint)1518500249;
                b = (b << 13) | (b >> 19);

                // Round 3
                a += (b ^ c ^ d) + (block[0]) + (uint)1859775393;
                a = (a << 3) | (a >> 29);
                // Round 3 takes the words in the order 0, 8, 4, 12, 2, 10, ... and uses XOR parity
                // with the constant 0x6ED9EBA1.
                d += (a ^ b ^ c) + (block[8]) + (uint)1859775393;
                d = (d << 9) | (d >> 23);
                c += (d ^ a ^ b) + (block[4]) + (uint)1859775393;
                c = (c << 11) | (c >> 21);
                b += (c ^ d ^ a) + (block[12]) + (uint)1859775393;
                b = (b << 15) | (b >> 17);
                a += (b ^ c ^ d) + (block[2]) + (uint)1859775393;
                a = (a << 3) | (a >> 29);
                d += (a ^ b ^ c) + (block[10]) + (uint)1859775393;
                d = (d << 9) | (d >> 23);
                c += (d ^ a ^ b) + (block[6]) + (uint)1859775393;
                c = (c << 11) | (c >> 21);
                b += (c ^ d ^ a) + (block[14]) + (uint)1859775393;
                b = (b << 15) | (b >> 17);
                a += (b ^ c ^ d) + (block[1]) + (uint)1859775393;
                a = (a << 3) | (a >> 29);
                d += (a ^ b ^ c) + (block[9]) + (uint)1859775393;
                d = (d << 9) | (d >> 23);
                c += (d ^ a ^ b) + (block[5]) + (uint)1859775393;
                c = (c << 11) | (c >> 21);
                b += (c ^ d ^ a) + (block[13]) + (uint)1859775393;
                b = (b << 15) | (b >> 17);
                a += (b ^ c ^ d) + (block[3]) + (uint)1859775393;
                a = (a << 3) | (a >> 29);
                d += (a ^ b ^ c) + (block[11]) + (uint)1859775393;
                d = (d << 9) | (d >> 23);
                c += (d ^ a ^ b) + (block[7]) + (uint)1859775393;
                c = (c << 11) | (c >> 21);
                b += (c ^ d ^ a) + (block[15]) + (uint)1859775393;
                b = (b << 15) | (b >> 17);

            // Adding the working values into the previous state wraps modulo 2^32. This addition
            // links each block to all the blocks before it.
            state[0] += a;
            state[1] += b;
            state[2] += c;
            state[3] += d;
            // HashCore and HashFinal both depend on this reset to refill the buffer from index 0.
            bufferLength = 0;
        }

        /// <summary>
        /// The result depends only on first, second and third, joined in that order, with null
        /// becoming an empty string. second has type T3 and third has type T2.
        /// </summary>
        internal static string Concatenate<T1, T2, T3>(T1 first, T3 second, T2 third, short key, short check)
        {
            return string.Concat((object)first, (object)second, (object)third);
        }
    }
}
