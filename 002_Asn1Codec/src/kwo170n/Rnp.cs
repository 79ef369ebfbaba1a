/*
 * Computes the 128-bit MD4 digest as a HashAlgorithm. HashCore gathers input into 64-byte blocks
 * and runs the compression step r each time a block fills. HashFinal pads the tail, appends the
 * message length in bits, compresses the last block or blocks and writes the four state words out
 * little-endian. Because HashFinal zeroes _H, Initialize must load the starting words before each
 * digest.
 */
using System;
using System.Security.Cryptography;

namespace kwo170n
{
    internal sealed class Rnp : HashAlgorithm
    {
        /// <summary>
        /// Holds the four 32-bit chaining words. Each call to r adds into them, and HashFinal reads
        /// them to form the digest.
        /// </summary>
        private uint[] _H;

        /// <summary>
        /// Counts the bytes currently buffered in the block, from 0 to 64. It returns to 0 after
        /// each r call.
        /// </summary>
        private int _partHashLen;

        /// <summary>
        /// Here x buffers the current 64-byte block, y holds the 16 words decoded from it, and k
        /// counts the total message bytes.
        /// </summary>
        private MelmeTro.OdataOps.ReadSPSchema.A _partial;

        public Rnp()
        {
            _partial = new MelmeTro.OdataOps.ReadSPSchema.A();

            _H = new uint[4];

            _partial.x = new byte[64];
            _partial.y = new uint[16];

            _partHashLen = 0;
            _partial.k = 0L;

            // The size is given in bits and matches the 16-byte digest built in HashFinal.
            base.HashSizeValue = 128;

            RSn.x<HashAlgorithm>(this, 99, 23);
        }

        public override void Initialize()
        {
            // The chained assignment clears both the buffered-byte count and the total length at
            // once.
            _partial.k = _partHashLen = 0;

            _H[0] = 0x67452301;
            _H[1] = 0xefcdab89;
            _H[2] = 0x98badcfe;
            _H[3] = 0x10325476;
        }

        /// <summary>
        /// Here b is the input, n the read offset and o the bytes left. Each pass takes a chunk no
        /// larger than the room left in the block and advances both counters by its length.
        /// </summary>
        protected override void HashCore(byte[] b, int n, int o)
        {
            while (o > 0)
            {
                int length = MathMinProxy.j(o, 64 - _partHashLen, 149, 231);

                nFj.x<Array, Array>(b, n, _partial.x, _partHashLen, length, 776, 856);

                o -= length;
                n += length;

                _partial.k += length;

                // A block is processed only when exactly 64 bytes are buffered, and r then resets
                // the count to start the next block.
                if ((_partHashLen += length) == 64)
                {
                    r();
                }
            }
        }

        protected override byte[] HashFinal()
        {
            // Padding starts with a single 0x80 byte right after the last message byte.
            _partial.x[_partHashLen++] = 0x80;

            // The last 8 bytes of a block carry the length, so once more than 56 bytes are in use
            // the block is zero-filled and compressed first. For example, 60 buffered bytes plus
            // 0x80 give 61, so a second block of 56 zeros follows. With 55 bytes, the 0x80 makes
            // 56 and the length still fits.
            if (_partHashLen > 56)
            {
                while (_partHashLen < 64)
                {
                    _partial.x[_partHashLen++] = 0;
                }

                r();
            }

            while (_partHashLen < 56)
            {
                _partial.x[_partHashLen++] = 0;
            }

            // Converts the byte count into a bit count before it is written.
            _partial.k *= 8L;

            // This loop runs twice, storing the 64-bit bit count little-endian in bytes 56 to 63,
            // low word first.
            while (_partHashLen < 64)
            {
                _partial.x[_partHashLen++] = (byte)(_partial.k & 0xFF);
                _partial.x[_partHashLen++] = (byte)(_partial.k >> 8);
                _partial.x[_partHashLen++] = (byte)(_partial.k >> 0x10);
                _partial.x[_partHashLen++] = (byte)(_partial.k >> 0x18);
                _partial.k >>= 32;
            }

            r();

            HashValue = new byte[16];

            // Each state word is written low byte first in the order _H[0] to _H[3]. It is then
            // cleared, so a second digest needs Initialize again.
            for (int i = 0, j = 0; i < 4; i++)
            {
                HashValue[j++] = (byte)(_H[i] & 0xFF);
                HashValue[j++] = (byte)(_H[i] >> 8);
                HashValue[j++] = (byte)(_H[i] >> 0x10);
                HashValue[j++] = (byte)(_H[i] >> 0x18);

                _H[i] = 0;
            }

            return (byte[])HashValue;
        }

        /// <summary>
        /// Decodes the buffered block into 16 words, runs three rounds of 16 steps on copies of the
        /// state words, and adds the results back into _H.
        /// </summary>
        private void r()
        {
            uint A0000 = _H[0];
            uint A0001 = _H[1];
            uint A0002 = _H[2];
            uint A0003 = _H[3];

            for (int i = 0, j = 0; i < 16; i++)
            {
                // Builds each word little-endian from four consecutive bytes, so bytes 0 to 3
                // become word 0.
                _partial.y[i] = (uint)(_partial.x[j++] & 0xFF | _partial.x[j++] << 8 & 0xFF00 | _partial.x[j++] << 0x10 & 0xFF0000) | (uint)_partial.x[j++] << 0x18 & 0xFF000000;
            }

            // In round 1, (x & y) | (~x & z) takes bits from y where x is set and from z
            // elsewhere. Words are used in order 0 to 15 with left rotations of 3, 7, 11 and 19,
            // since each shift pair sums to 32.
            A0000 += (A0001 & A0002 | ~A0001 & A0003) + _partial.y[0x00];
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 & A0001 | ~A0000 & A0002) + _partial.y[0x01];
            A0003 = A0003 << 7 | A0003 >> 0x19;
            A0002 += (A0003 & A0000 | ~A0003 & A0001) + _partial.y[0x02];
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 & A0003 | ~A0002 & A0000) + _partial.y[0x03];
            A0001 = A0001 << 0x13 | A0001 >> 0x0D;
            A0000 += (A0001 & A0002 | ~A0001 & A0003) + _partial.y[0x04];
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 & A0001 | ~A0000 & A0002) + _partial.y[0x05];
            A0003 = A0003 << 7 | A0003 >> 0x19;
            A0002 += (A0003 & A0000 | ~A0003 & A0001) + _partial.y[0x06];
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 & A0003 | ~A0002 & A0000) + _partial.y[0x07];
            A0001 = A0001 << 0x13 | A0001 >> 0x0D;
            A0000 += (A0001 & A0002 | ~A0001 & A0003) + _partial.y[0x08];
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 & A0001 | ~A0000 & A0002) + _partial.y[0x09];
            A0003 = A0003 << 7 | A0003 >> 0x19;
            A0002 += (A0003 & A0000 | ~A0003 & A0001) + _partial.y[0x0A];
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 & A0003 | ~A0002 & A0000) + _partial.y[0x0B];
            A0001 = A0001 << 0x13 | A0001 >> 0x0D;
            A0000 += (A0001 & A0002 | ~A0001 & A0003) + _partial.y[0x0C];
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 & A0001 | ~A0000 & A0002) + _partial.y[0x0D];
            A0003 = A0003 << 7 | A0003 >> 0x19;
            A0002 += (A0003 & A0000 | ~A0003 & A0001) + _partial.y[0x0E];
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 & A0003 | ~A0002 & A0000) + _partial.y[0x0F];
            A0001 = A0001 << 0x13 | A0001 >> 0x0D;

            // Round 2 uses the bitwise majority of the three words and adds 0x5A827999. It reads
            // the words by column (0, 4, 8, 12, 1, …) and rotates by 3, 5, 9 and 13.
            A0000 += ((A0001 & A0002) | (A0001 & A0003) | (A0002 & A0003)) + _partial.y[0x00] + 0x5A827999;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += ((A0000 & A0001) | (A0000 & A0002) | (A0001 & A0002)) + _partial.y[0x04] + 0x5A827999;
            A0003 = A0003 << 5 | A0003 >> 0x1B;
            A0002 += ((A0003 & A0000) | (A0003 & A0001) | (A0000 & A0001)) + _partial.y[0x08] + 0x5A827999;
            A0002 = A0002 << 9 | A0002 >> 0x17;
            A0001 += ((A0002 & A0003) | (A0002 & A0000) | (A0003 & A0000)) + _partial.y[0x0C] + 0x5A827999;
            A0001 = A0001 << 0x0D | A0001 >> 0x13;
            A0000 += ((A0001 & A0002) | (A0001 & A0003) | (A0002 & A0003)) + _partial.y[0x01] + 0x5A827999;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += ((A0000 & A0001) | (A0000 & A0002) | (A0001 & A0002)) + _partial.y[0x05] + 0x5A827999;
            A0003 = A0003 << 5 | A0003 >> 0x1B;
            A0002 += ((A0003 & A0000) | (A0003 & A0001) | (A0000 & A0001)) + _partial.y[0x09] + 0x5A827999;
            A0002 = A0002 << 9 | A0002 >> 0x17;
            A0001 += ((A0002 & A0003) | (A0002 & A0000) | (A0003 & A0000)) + _partial.y[0x0D] + 0x5A827999;
            A0001 = A0001 << 0x0D | A0001 >> 0x13;
            A0000 += ((A0001 & A0002) | (A0001 & A0003) | (A0002 & A0003)) + _partial.y[0x02] + 0x5A827999;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += ((A0000 & A0001) | (A0000 & A0002) | (A0001 & A0002)) + _partial.y[0x06] + 0x5A827999;
            A0003 = A0003 << 5 | A0003 >> 0x1B;
            A0002 += ((A0003 & A0000) | (A0003 & A0001) | (A0000 & A0001)) + _partial.y[0x0A] + 0x5A827999;
            A0002 = A0002 << 9 | A0002 >> 0x17;
            A0001 += ((A0002 & A0003) | (A0002 & A0000) | (A0003 & A0000)) + _partial.y[0x0E] + 0x5A827999;
            A0001 = A0001 << 0x0D | A0001 >> 0x13;
            A0000 += ((A0001 & A0002) | (A0001 & A0003) | (A0002 & A0003)) + _partial.y[0x03] + 0x5A827999;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += ((A0000 & A0001) | (A0000 & A0002) | (A0001 & A0002)) + _partial.y[0x07] + 0x5A827999;
            A0003 = A0003 << 5 | A0003 >> 0x1B;
            A0002 += ((A0003 & A0000) | (A0003 & A0001) | (A0000 & A0001)) + _partial.y[0x0B] + 0x5A827999;
            A0002 = A0002 << 9 | A0002 >> 0x17;
            A0001 += ((A0002 & A0003) | (A0002 & A0000) | (A0003 & A0000)) + _partial.y[0x0F] + 0x5A827999;
            A0001 = A0001 << 0x0D | A0001 >> 0x13;

            // Round 3 uses the XOR of the three words and adds 0x6ED9EBA1. It reads the words in
            // the order 0, 8, 4, 12, 2, 10, 6, 14 and so on, rotating by 3, 9, 11 and 15.
            A0000 += (A0001 ^ A0002 ^ A0003) + _partial.y[0x00] + 0x6ED9EBA1;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 ^ A0001 ^ A0002) + _partial.y[0x08] + 0x6ED9EBA1;
            A0003 = A0003 << 9 | A0003 >> 0x17;
            A0002 += (A0003 ^ A0000 ^ A0001) + _partial.y[0x04] + 0x6ED9EBA1;
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 ^ A0003 ^ A0000) + _partial.y[0x0C] + 0x6ED9EBA1;
            A0001 = A0001 << 0x0F | A0001 >> 0x11;
            A0000 += (A0001 ^ A0002 ^ A0003) + _partial.y[0x02] + 0x6ED9EBA1;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 ^ A0001 ^ A0002) + _partial.y[0x0A] + 0x6ED9EBA1;
            A0003 = A0003 << 9 | A0003 >> 0x17;
            A0002 += (A0003 ^ A0000 ^ A0001) + _partial.y[0x06] + 0x6ED9EBA1;
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 ^ A0003 ^ A0000) + _partial.y[0x0E] + 0x6ED9EBA1;
            A0001 = A0001 << 0x0F | A0001 >> 0x11;
            A0000 += (A0001 ^ A0002 ^ A0003) + _partial.y[0x01] + 0x6ED9EBA1;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 ^ A0001 ^ A0002) + _partial.y[0x09] + 0x6ED9EBA1;
            A0003 = A0003 << 9 | A0003 >> 0x17;
            A0002 += (A0003 ^ A0000 ^ A0001) + _partial.y[0x05] + 0x6ED9EBA1;
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 ^ A0003 ^ A0000) + _partial.y[0x0D] + 0x6ED9EBA1;
            A0001 = A0001 << 0x0F | A0001 >> 0x11;
            A0000 += (A0001 ^ A0002 ^ A0003) + _partial.y[0x03] + 0x6ED9EBA1;
            A0000 = A0000 << 3 | A0000 >> 0x1D;
            A0003 += (A0000 ^ A0001 ^ A0002) + _partial.y[0x0B] + 0x6ED9EBA1;
            A0003 = A0003 << 9 | A0003 >> 0x17;
            A0002 += (A0003 ^ A0000 ^ A0001) + _partial.y[0x07] + 0x6ED9EBA1;
            A0002 = A0002 << 0x0B | A0002 >> 0x15;
            A0001 += (A0002 ^ A0003 ^ A0000) + _partial.y[0x0F] + 0x6ED9EBA1;
            A0001 = A0001 << 0x0F | A0001 >> 0x11;

            // The results are added back into the chaining words, with uint addition wrapping
            // modulo 2^32.
            _H[0] += A0000;
            _H[1] += A0001;
            _H[2] += A0002;
            _H[3] += A0003;

            // Resetting the count here lets both HashCore and HashFinal begin filling a fresh
            // block after every compression.
            _partHashLen = 0;
        }
    }
}
