using System;
using System.Text;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// The abstract class represents a stream that contains only byte array data.
    /// </summary>
    internal abstract class PacketReaderBase : IBinaryReader
    {
        /// <summary>
        /// Shared scratch buffer for fixed-size reads; every read of up to CacheSize bytes
        /// overwrites it, so callers must consume the result before the next read.
        /// </summary>
        private byte[] cache = null;

        /// <summary>
        /// The private readonly field represents the length of the cache array.
        /// </summary>
        private readonly int CacheSize = 128;

        protected PacketReaderBase() : base()
        {
            // Allocated once per reader so that small numeric reads never allocate.
            cache = new byte[CacheSize];
        }

        /// <summary>
        /// Remembers the current position on the stream.
        /// </summary>
        public abstract void Mark();

        /// <summary>
        /// Returns to the remembered position on the stream.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Sets the current position to a specified byte index.
        /// </summary>
        /// <param name="c">A byte index.</param>
        public abstract void SeekTo(int c);

        /// <summary>
        /// Gets the number of remaining bytes.
        /// </summary>
        public abstract int RemainingCount();

        /// <summary>
        /// Determines whether more data remains on the stream.
        /// </summary>
        public abstract bool ReadBool();

        /// <summary>
        /// Moves a specified byte length based on the current position.
        /// </summary>
        /// <param name="c">Length of bytes.</param>
        public abstract void Skip(int c);

        /// <summary>
        /// Reads the specified bytes on the stream and copies them to an array.
        /// </summary>
        /// <param name="c">The storage array.</param>
        /// <param name="g">The byte index where the array begins storing.</param>
        /// <param name="h">Byte length to read.</param>
        /// <returns>The number of bytes read.</returns>
        public abstract int ReadBytes(byte[] c, int g, int h);

        /// <summary>
        /// Reads a sequence of bytes from the current stream and advances 
        /// the position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="c">Internal read byte buffer.</param>
        /// <param name="e">The number of bytes to read from the current source.</param>
        /// <returns>The number of bytes actually read.</returns>
        public int ReadInto(byte[] c, int e)
        {
            // Always fills from index 0 of the target, which is what lets ReadChunk reuse the
            // cache without an offset.
            int result = ReadBytes(c, 0, e);
            return result;
        }

        /// <summary>
        /// Reads the following a single byte.
        /// </summary>
        /// <returns>Returns the value of a byte.</returns>
        public virtual int ReadInt16()
        {
            // Named Int16 but consumes one byte and returns 0..255; the mask keeps the value
            // unsigned.
            byte[] buffer = ReadChunk(1);
            int result = 255 & buffer[0];
            return result;
        }

        /// <summary>
        /// Reads the following two bytes.
        /// </summary>
        /// <returns>Returns the value of two bytes.</returns>
        public int ReadInt32()
        {
            byte[] buffer = ReadChunk(2);
            // Little-endian: buffer[0] is the low byte, so bytes 0x34 0x12 give 0x1234.
            int result = (0xFF00 & buffer[1] << 8)
                | (0xFF & buffer[0]);

            return result;
        }

        /// <summary>
        /// Reads the following three bytes.
        /// </summary>
        /// <returns>Returns the value of three bytes.</returns>
        public int ReadUInt16()
        {
            byte[] buffer = ReadChunk(3);
            // Little-endian three-byte value in 0..0xFFFFFF; bytes 0x01 0x02 0x03 give 0x030201.
            int result = (0xFF0000 & (buffer[2] << 16))
                | (0xFF00 & (buffer[1] << 8))
                | (0xFF & buffer[0]);

            return result;
        }

        /// <summary>
        /// Reads the following four bytes.
        /// </summary>
        /// <returns>Returns the value of four bytes.</returns>
        public int ReadUInt32()
        {
            byte[] buffer = ReadChunk(4);
            // The long mask and cast to int keep bit 31 as the sign, so bytes FF FF FF FF give -1
            // rather than an overflow.
            int result = ((int)(0xFF000000L & (buffer[3] << 24)))
                | (0xFF0000 & (buffer[2] << 16))
                | (0xFF00 & (buffer[1] << 8))
                | (0xFF & buffer[0]);

            return result;
        }

        /// <summary>
        /// Reads the following eight bytes.
        /// </summary>
        /// <returns>Returns the value of eight bytes.</returns>
        public long ReadInt64()
        {
            byte[] buffer = ReadChunk(8);

            // Upper four bytes are built as ulong so the shifts of 32 or more bits are not
            // truncated to int width.
            ulong high = (0xFF00000000000000UL & (((ulong)buffer[7]) << 56))
                | (0x00FF000000000000UL & (((ulong)buffer[6]) << 48))
                | (0x0000FF0000000000UL & (((ulong)buffer[5]) << 40))
                | (0x000000FF00000000UL & (((ulong)buffer[4]) << 32));

            // The int cast sign-extends the low word; the 0xFFFFFFFF mask below removes that
            // extension before combining.
            long low = (int)((0xFF000000L & (buffer[3] << 24)))
                | (0xFF0000 & (buffer[2] << 16))
                | (0xFF00 & (buffer[1] << 8))
                | (0xFF & buffer[0]);

            long result = (long)high
                | (0xFFFFFFFFL & low);

            return result;
        }

        /// <summary>
        /// Reads a 4-byte single-precision floating-point value.
        /// </summary>
        /// <returns>The 4-byte single-precision floating-point value.</returns>
        public float ReadSingle()
        {
            // The returned buffer may be the shared cache, so it is converted at once.
            byte[] buffer = ReadChunk(4);
            float result = GetSingle(buffer, 0);
            return result;
        }

        /// <summary>
        /// Reads an eight-byte floating point value.
        /// </summary>
        /// <returns>The eight-byte floating point value.</returns>
        public double ReadDouble()
        {
            byte[] buffer = ReadChunk(8);
            double result = GetDouble(buffer, 0);
            return result;
        }

        /// <summary>
        /// Reads the following two bytes with the big-endian mode.
        /// </summary>
        /// <returns>Returns the value of two bytes.</returns>
        public int ReadCount()
        {
            byte[] buffer = ReadChunk(2);
            // Big-endian: buffer[0] is the high byte, so bytes 0x12 0x34 give 0x1234.
            int result = (0xFF00 & (buffer[0] << 8))
                | (0xFF & buffer[1]);

            return result;
        }

        /// <summary>
        /// Reads the following three bytes with the big-endian mode.
        /// </summary>
        /// <returns>Returns the value of three bytes.</returns>
        public int ReadIndex()
        {
            byte[] buffer = ReadChunk(3);
            int result = (0xFF0000 & (buffer[0] << 16))
                | (0xFF00 & (buffer[1] << 8))
                | (0xFF & buffer[2]);

            return result;
        }

        /// <summary>
        /// Reads the following four bytes with the big-endian mode.
        /// </summary>
        /// <returns>Returns the value of four bytes.</returns>
        public int ReadLength()
        {
            byte[] buffer = ReadChunk(4);
            // Big-endian four bytes; bit 31 becomes the sign, so 80 00 00 00 gives int.MinValue.
            int result = ((int)(0xFF000000L & (buffer[0] << 24)))
                | (0xFF0000 & (buffer[1] << 16))
                | (0xFF00 & (buffer[2] << 8))
                | (0xFF & buffer[3]);

            return result;
        }

        /// <summary>
        /// Reads the following eight bytes with the big-endian mode.
        /// </summary>
        /// <returns>Returns the value of eight bytes.</returns>
        public long ReadOffset()
        {
            byte[] buffer = ReadChunk(8);

            // Big-endian eight bytes: buffer[0] is the most significant, mirroring ReadInt64.
            ulong high = (0xFF00000000000000UL & (((ulong)buffer[0]) << 56))
                | (0x00FF000000000000UL & (((ulong)buffer[1]) << 48))
                | (0x0000FF0000000000UL & (((ulong)buffer[2]) << 40))
                | (0x000000FF00000000UL & (((ulong)buffer[3]) << 32));

            long low = (int)((0xFF000000L & (buffer[4] << 24)))
                | (0xFF0000 & (buffer[5] << 16))
                | (0xFF00 & (buffer[6] << 8))
                | (0xFF & buffer[7]);

            long result = (long)high | (0xFFFFFFFFL & low);
            return result;
        }

        /// <summary>
        /// Reads a 4-byte single-precision floating-point value with the big-endian mode.
        /// </summary>
        /// <returns>The 4-byte single-precision floating-point value.</returns>
        public float ReadSingleScaled()
        {
            byte[] buffer = ReadBytes(4);
            // Converted through a reversed copy so BitConverter sees little-endian order.
            float result = GetSingleBE(buffer, 0);
            return result;
        }

        /// <summary>
        /// Reads an eight-byte floating point value with the big-endian mode.
        /// </summary>
        /// <returns>The eight-byte floating point value.</returns>
        public double ReadDoubleScaled()
        {
            byte[] buffer = ReadBytes(8);
            double result = GetDoubleBE(buffer, 0);
            return result;
        }

        /// <summary>
        /// Reads the specified number of bytes.
        /// </summary>
        /// <param name="c">Number of bytes to be read.</param>
        /// <returns>The array of byte to return.</returns>
        public byte[] ReadBytes(int c)
        {
            // Always a fresh array, never the shared cache, so the caller may keep it.
            byte[] buffer = new byte[c];
            int bytesRead = ReadInto(buffer, c);
            byte[] result = buffer;
            return result;
        }

        /// <summary>
        /// Reads a sequence of bytes with a specified number of bytes, 
        /// initializes a string object with the byte array in 
        /// a specified code page.
        /// </summary>
        /// <param name="c">The number of bytes to read.</param>
        /// <param name="e">Code page used to initialize a string from byte arrays.</param>
        /// <returns>A string object initialized by the array of bytes read.</returns>
        public virtual string ReadString(int c, Encoding e)
        {
            // For up to CacheSize bytes this decodes straight out of the shared cache, which is
            // safe only because decoding finishes before any later read.
            byte[] tempBytes = ReadChunk(c);
            string result = DecodeString(tempBytes, 0, c, e);
            return result;
        }

        /// <summary>
        /// Converts a specified byte to a single precision floating point number
        /// in little-endian mode.
        /// </summary>
        /// <param name="c">Byte data</param>
        /// <param name="e">Start index</param>
        /// <returns>A single precision floating point number.</returns>
        public static float GetSingle(byte[] c, int e)
        {
            // BitConverter uses the machine's byte order, which is little-endian on the usual .NET
            // Framework platforms.
            float result = BitConverter.ToSingle(c, e);
            return result;
        }

        /// <summary>
        /// Converts a specified byte to a single precision floating point number
        /// in big-endian mode.
        /// </summary>
        /// <param name="c">Byte data.</param>
        /// <param name="e">Start index.</param>
        /// <returns>A single precision floating point number.</returns>
        public static float GetSingleBE(byte[] c, int e)
        {
            // Reverses the whole array length, so c must hold exactly the value's bytes from e
            // onward; a longer array shifts the read bytes.
            c = ReverseBytes(c, e);
            float result = BitConverter.ToSingle(c, 0);
            return result;
        }

        /// <summary>
        /// Converts a specified byte to a double precision floating point number
        /// in little-endian mode.
        /// </summary>
        /// <param name="c">Byte data.</param>
        /// <param name="e">Start index.</param>
        /// <returns>A double precision floating point number.</returns>
        public static double GetDouble(byte[] c, int e)
        {
            double result = BitConverter.ToDouble(c, e);
            return result;
        }

        /// <summary>
        /// Converts a specified byte to a double precision floating point number
        /// in big-endian mode.
        /// </summary>
        /// <param name="c">Byte data.</param>
        /// <param name="e">Start index.</param>
        /// <returns>A double precision floating point number.</returns>
        public static double GetDoubleBE(byte[] c, int e)
        {
            c = ReverseBytes(c, e);
            double result = BitConverter.ToDouble(c, 0);
            return result;
        }

        /// <summary>
        /// Converts a specified byte to a string with a specified encoding 
        /// in little-endian mode.
        /// </summary>
        /// <param name="c">Byte data.</param>
        /// <param name="e">Start index.</param>
        /// <param name="g">Number of bytes to read.</param>
        /// <param name="h">Specified encoding.</param>
        /// <returns>A string object.</returns>
        public static string DecodeString(byte[] c, int e, int g, Encoding h)
        {
            string result;
            // A null array yields a null string rather than an exception.
            if (null == c)
            {
                result = null;
            }
            else
            {
                try
                {
                    result = (h.GetString(c, e, g));
                }
                catch (Exception ex)
                {
                    // Any decoding failure is reported as an IOException carrying the original
                    // message.
                    throw new IOException(ErrorMessages6.GetMessage(ex));
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a specified byte to an array of bytes in big-endian mode.
        /// </summary>
        /// <param name="c">Byte data.</param>
        /// <param name="e">Start index.</param>
        /// <returns>An array of bytes.</returns>
        public static byte[] ReverseBytes(byte[] c, int e)
        {
            // The copy is c.Length long regardless of e, so a non-zero e reads past the end unless
            // the caller sizes c accordingly.
            int num = c.Length;
            byte[] bufferBigEndian = new byte[num];

            int i = 0;
            while (i < num)
            {
                // Index e + (num - 1 - i) takes the source from its last byte backwards.
                bufferBigEndian[i] = c[num - i - 1 + e];
                i++;
            }

            return bufferBigEndian;
        }

        /// <summary>
        /// Converts the specified bytes to a number in the big-endian mode.
        /// </summary>
        /// <param name="c">Byte data.</param>
        /// <param name="e">Start index.</param>
        /// <param name="g">Number of bytes to read.</param>
        /// <returns>The number read.</returns>
        public static long GetBigEndianValue(byte[] c, int e, int g)
        {
            long result = 0;
            int i = 0;
            // A do-while, so at least one byte is always read even when g is 0 or negative.
            do
            {
                // Shifting before each OR builds big-endian order: 0x01 0x02 gives 0x0102.
                result <<= 8;
                result |= 255 & c[e + i];
                i++;
            }

            while (--g > 0);

            return result;
        }

        /// <summary>
        /// Converts a specified byte to a int64 number in little-endian mode.
        /// </summary>
        /// <param name="c">Byte data.</param>
        /// <param name="e">Start index.</param>
        /// <returns>A int64 number.</returns>
        public static long GetInt64(byte[] c, int e)
        {
            // Same little-endian assembly as ReadInt64, but from an arbitrary offset e.
            ulong high = (0xFF00000000000000UL & (((ulong)c[e + 7]) << 56))
                | (0x00FF000000000000UL & (((ulong)c[e + 6]) << 48))
                | (0x0000FF0000000000UL & (((ulong)c[e + 5]) << 40))
                | (0x000000FF00000000UL & (((ulong)c[e + 4]) << 32));

            long low = (int)((0xFF000000L & (c[e + 3] << 24)))
                | (0xFF0000 & (c[e + 2] << 16))
                | (0xFF00 & (c[e + 1] << 8))
                | (0xFF & c[e]);

            long result = (long)high
                | (0xFFFFFFFFL & low);

            return result;
        }

        /// <summary>
        /// Reads a specified number of bytes.
        /// </summary>
        /// <param name="c">Specified number of bytes to be read.</param>
        /// <returns>The array of byte to return.</returns>
        protected byte[] ReadChunk(int c)
        {
            byte[] buffer;
            // Small reads reuse the cache, whose length may exceed c; callers must use only the
            // first c bytes.
            if (c <= CacheSize)
            {
                ReadInto(cache, c);
                buffer = cache;
            }
            else
            {
                // Larger reads get a fresh array of exactly c bytes.
                buffer = ReadBytes(c);
            }

            return buffer;
        }
    }
}
