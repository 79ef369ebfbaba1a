using System;
using System.Text;
using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// Encapsulates a special stream to write byte arrays.
    /// </summary>
    internal abstract class PacketWriterBase : IBinaryWriter
    {
        protected PacketWriterBase() : base() { }

        /// <summary>
        /// Writes bytes to the stream.
        /// </summary>
        /// <param name="c">An array of byte that stores data written.</param>
        /// <param name="e">The byte index that begins writing.</param>
        /// <param name="g">The byte length.</param>
        public abstract void WriteRaw(byte[] c, int e, int g);

        /// <summary>
        /// Gets the length of the stream.
        /// </summary>
        public abstract int Length();

        /// <summary>
        /// Returns a byte array that contains all data written.
        /// </summary>
        public abstract byte[] ToArray();

        /// <summary>
        /// Clears all written data.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Writes a byte that does not have mark to the stream.
        /// </summary>
        /// <param name="c">A value that does not have mark.</param>
        public void WriteCount(int c)
        {
            // Writes only the low byte of c; higher bits are discarded.
            byte[] temp = new byte[1];
            temp[0] = (byte)(0xff & c);
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a two-byte integer that does not have mark to the stream.
        /// </summary>
        /// <param name="c">Two-byte integer that does not have mark.</param>
        public void WriteInt32(int c)
        {
            // Big-endian: 0x1234 is written as 0x12 0x34.
            byte[] temp = new byte[2];
            temp[1] = (byte)(0xff & c);
            temp[0] = (byte)(0xff & (c >> 8));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a three-byte integer that does not have mark to the stream.
        /// </summary>
        /// <param name="c">Three-byte integer that does not have mark.</param>
        public void WriteInt16(int c)
        {
            // Big-endian three bytes; bits above 23 are dropped.
            byte[] temp = new byte[3];
            temp[2] = (byte)(0xff & c);
            temp[1] = (byte)(0xff & (c >> 8));
            temp[0] = (byte)(0xff & (c >> 16));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a four-byte integer that does not have mark to the stream.
        /// </summary>
        /// <param name="c">Four-byte integer that does not have mark.</param>
        public void WriteUInt16(int c)
        {
            byte[] temp = new byte[4];
            temp[3] = (byte)(0xff & c);
            // c is shifted in place here, so the next two shifts of 8 and 16 read bits 16 and 24;
            // the result is still the big-endian four bytes of the original value.
            temp[2] = (byte)(0xff & (c >>= 8));
            temp[1] = (byte)(0xff & (c >> 8));
            temp[0] = (byte)(0xff & (c >> 16));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a eight-byte integer that does not have mark to the stream.
        /// </summary>
        /// <param name="c">Eight-byte integer that does not have mark.</param>
        public void WriteUInt64(long c)
        {
            byte[] temp = new byte[8];
            temp[7] = (byte)(0xff & c);
            // Each step shifts c in place by another 8 bits, so the array fills from least
            // significant at index 7 to most significant at index 0.
            temp[6] = (byte)(0xff & (c >>= 8));
            temp[5] = (byte)(0xff & (c >>= 8));
            temp[4] = (byte)(0xff & (c >>= 8));
            temp[3] = (byte)(0xff & (c >>= 8));
            temp[2] = (byte)(0xff & (c >>= 8));
            temp[1] = (byte)(0xff & (c >>= 8));
            temp[0] = (byte)(0xff & (c >> 8));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a two-byte integer to the stream in little-endian order.
        /// </summary>
        /// <param name="c">Two-byte integer that does not have mark.</param>
        public void WriteIndex(int c)
        {
            // Little-endian: 0x1234 is written as 0x34 0x12.
            byte[] temp = new byte[2];
            temp[0] = (byte)(0xff & c);
            temp[1] = (byte)(0xff & (c >> 8));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a three-byte integer that does not have mark in little-endian order.
        /// </summary>
        /// <param name="c">Three-byte integer that does not have mark.</param>
        public void WriteLength(int c)
        {
            byte[] temp = new byte[3];
            temp[0] = (byte)(0xff & c);
            temp[1] = (byte)(0xff & (c >> 8));
            temp[2] = (byte)(0xff & (c >> 16));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a four-byte integer that does not have mark in little-endian order.
        /// </summary>
        /// <param name="c">Four-byte integer that does not have mark.</param>
        public void WriteOffset(int c)
        {
            byte[] temp = new byte[4];
            temp[0] = (byte)(0xff & c);
            temp[1] = (byte)(0xff & (c >> 8));
            temp[2] = (byte)(0xff & (c >> 16));
            temp[3] = (byte)(0xff & (c >> 24));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a eight-byte integer to the stream in little-endian order.
        /// </summary>
        /// <param name="c">Eight-byte integer that does not have mark.</param>
        public void WriteInt64(long c)
        {
            // Little-endian eight bytes; >> on a long is arithmetic, but the 0xff mask keeps each
            // byte correct for negative values.
            byte[] temp = new byte[8];
            temp[0] = (byte)(0xff & c);
            temp[1] = (byte)(0xff & (c >> 8));
            temp[2] = (byte)(0xff & (c >> 16));
            temp[3] = (byte)(0xff & (c >> 24));
            temp[4] = (byte)(0xff & (c >> 32));
            temp[5] = (byte)(0xff & (c >> 40));
            temp[6] = (byte)(0xff & (c >> 48));
            temp[7] = (byte)(0xff & (c >> 56));
            WriteBytes(temp);
        }

        /// <summary>
        /// Writes a byte array to the stream.
        /// </summary>
        /// <param name="c">Byte array to write.</param>
        public void WriteBytes(byte[] c)
        {
            // Throws on a null array.
            WriteRaw(c, 0, c.Length);
        }

        /// <summary>
        /// Writes a string object to the stream with a specified encoding.
        /// </summary>
        /// <param name="c">String object to write.</param>
        /// <param name="e">Specified encoding.</param>
        public void WriteString(string c, Encoding e)
        {
            // A null string gives a null array, which then makes WriteBytes throw.
            byte[] byteArr = GetStringBytes(c, e);
            WriteBytes(byteArr);
        }

        /// <summary>
        /// Writes a single-precision floating-point value to the stream with the big-endian mode.
        /// </summary>
        /// <param name="c">Single-precision floating-point value.</param>
        public void WriteSingle(float c)
        {
            byte[] buffer = GetSingleBytes(c);
            // Reversing the machine-order bytes yields big-endian on a little-endian host.
            buffer = ReverseBytes(buffer);
            WriteBytes(buffer);
        }

        /// <summary>
        /// Writes a single-precision floating-point value.
        /// </summary>
        /// <param name="c">Single-precision floating-point value.</param>
        public void WriteSingleScaled(float c)
        {
            // Written in machine order, with no reversal, unlike WriteSingle.
            byte[] buffer = GetSingleBytes(c);
            WriteBytes(buffer);
        }

        /// <summary>
        /// Writes a double-precision floating-point value to the stream with 
        /// the big-endian mode.
        /// </summary>
        /// <param name="c">Eight-byte floating point value.</param>
        public void WriteDouble(double c)
        {
            byte[] buffer = GetDoubleBytes(c);
            buffer = ReverseBytes(buffer);
            WriteBytes(buffer);
        }

        /// <summary>
        /// Writes a double-precision floating-point value.
        /// </summary>
        /// <param name="c">Eight-byte floating point value.</param>
        public void WriteDoubleScaled(double c)
        {
            byte[] buffer = GetDoubleBytes(c);
            WriteBytes(buffer);
        }

        /// <summary>
        /// Converts a single precision floating point number to an array of bytes 
        /// in little-endian mode.
        /// </summary>
        /// <param name="c">A single precision floating point number.</param>
        /// <returns>A byte array.</returns>
        public static byte[] GetSingleBytes(float c)
        {
            byte[] result = BitConverter.GetBytes((float)c);
            return result;
        }

        /// <summary>
        /// Converts a double precision floating point number to a byte array
        /// in little-endian mode.
        /// </summary>
        /// <param name="c">A double precision floating point number.</param>
        /// <returns>A byte array.</returns>
        public static byte[] GetDoubleBytes(double c)
        {
            byte[] result = BitConverter.GetBytes((double)c);
            return result;
        }

        /// <summary>
        /// Converts a string to an array of bytes with a specified encoding.
        /// </summary>
        /// <param name="c">A string object.</param>
        /// <param name="e">Specified encoding.</param>
        /// <returns>An array of bytes</returns>
        public static byte[] GetStringBytes(string c, Encoding e)
        {
            byte[] result;
            if (null == c)
            {
                result = null;
            }
            else
            {
                try
                {
                    result = e.GetBytes(c);
                }
                catch (Exception ex)
                {
                    // Encoding failures are reported as IOException with the original message.
                    throw new IOException(ErrorMessages6.GetMessage(ex));
                }
            }

            return result;
        }

        protected void ThrowWriteError(Exception c)
        {
            // Keeps the message of the underlying failure; only a null exception gets the generic
            // text.
            if (null != c)
            {
                string txt = "";
                txt = c.Message;
                throw new IOException(txt);
            }
            throw new IOException("Cannot write bytes to the stream.");
        }

        /// <summary>
        /// Converts a byte to a byte array with another sequence.
        /// </summary>
        /// <param name="c">Byte array.</param>
        /// <returns>Byte array.</returns>
        public static byte[] ReverseBytes(byte[] c)
        {
            // Always a new array, so the input is left unchanged.
            byte[] convertedBytes = new byte[c.Length];
            int convertIndex = c.Length - 1;
            foreach (byte b in c)
            {
                convertedBytes[convertIndex--] = b;
            }

            return convertedBytes;
        }
    }
}
