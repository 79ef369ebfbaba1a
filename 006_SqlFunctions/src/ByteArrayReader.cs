using System;

namespace SqlFunctions
{
    /// <summary>
    /// The class represents a stream that is used to read a byte array.
    /// </summary>
    /// <remarks>
    /// The ByteArrayReader class inherits from the PacketReaderBase class.
    /// </remarks>
    internal class ByteArrayReader : PacketReaderBase
    {
        private byte[] data;

        private int position;

        private int length;

        /// <summary>
        /// -1 means no mark is set.
        /// </summary>
        private int markPosition = -1;

        /// <summary>
        /// Initializes an instance of the ByteArrayReader class with a byte array.
        /// </summary>
        /// <param name="c">A byte array to save.</param>
        public ByteArrayReader(byte[] c)
        {
            // Position points at the last byte consumed, so -1 means nothing read yet and the next
            // byte is index position + 1.
            this.position = -1;
            if (null != c)
            {
                this.data = c;
                length = c.Length;
            }
            else
            {
                // A null input becomes an empty array so later reads fail on bounds rather than on
                // null.
                this.data = EmptyBytes;
                length = 0;
            }
        }

        /// <summary>
        /// Remembers the current position.
        /// </summary>
        public override void Mark()
        {
            markPosition = position + 1;
        }

        /// <summary>
        /// Returns to the remembered position, if any, and forgets it.
        /// </summary>
        public override void Reset()
        {
            // Without a mark, Reset leaves the position as it is but still clears the mark.
            if (markPosition > -1)
            {
                position = markPosition - 1;
            }

            markPosition = -1;
        }

        /// <summary>
        /// Sets the byte index of the current data on the stream to a specified position.
        /// </summary>
        /// <param name="c">A byte index of current data on the stream.</param>
        public override void SeekTo(int c)
        {
            // Stored as c - 1 to keep the last-consumed convention; the next read returns byte c.
            position = c - 1;
        }

        /// <summary>
        /// Gets the number of remaining bytes.
        /// </summary>
        public override int RemainingCount()
        {
            // Example: length 10 and position 3 (bytes 0..3 read) leaves 6.
            int result = length - (position + 1);
            return result;
        }

        /// <summary>
        /// Determines whether more data remains on the stream.
        /// </summary>
        public override bool ReadBool()
        {
            bool result = position + 1 < length;
            return result;
        }

        /// <summary>
        /// Moves a specified byte length based on the current position.
        /// </summary>
        /// <param name="c">Length of bytes.</param>
        public override void Skip(int c)
        {
            // No bounds check; skipping past the end only makes later reads fail.
            position += c;
        }

        /// <summary>
        /// Reads bytes from the current data on the stream and obtains only one byte.
        /// </summary>
        /// <returns>The value of one byte.</returns>
        public override int ReadInt16()
        {
            // Pre-increments position and reads in one step, bypassing the cache used by the base
            // class.
            int result = 0xff & data[position = position + 1];
            return result;
        }

        /// <summary>
        /// Reads the specified bytes on the stream, and then copies them to an array.
        /// </summary>
        /// <param name="c">The storage array of the stream.</param>
        /// <param name="g">The byte index where the array begins storing.</param>
        /// <param name="h">Byte length that will read form stream.</param>
        /// <returns>The number of bytes read.</returns>
        public override int ReadBytes(byte[] c, int g, int h)
        {
            // Copies starting after the last consumed byte, then advances by h, reporting h as
            // read.
            SystemHelper.CopyArray(data, position + 1, c, g, h);
            position += h;
            int result = h;
            return result;
        }

        private static byte[] EmptyBytes = new byte[0];
    }
}
