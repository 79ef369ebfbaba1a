using System;

namespace SqlFunctions
{
    /// <summary>
    /// The class represents a special stream that writes to a memory buffer.
    /// </summary>
    /// <remarks>
    /// The PacketWriter class inherits from the PacketWriterBase class.
    /// </remarks>
    internal class PacketWriter : PacketWriterBase
    {
        /// <summary>
        /// All written bytes accumulate here until Reset is called.
        /// </summary>
        private MemoryBuffer buffer;

        public PacketWriter() : base()
        {
            buffer = new MemoryBuffer();
        }

        /// <summary>
        /// Writes bytes to the memory stream.
        /// </summary>
        /// <param name="c">An array of byte that stores data written.</param>
        /// <param name="e">The byte index that begins writing</param>
        /// <param name="g">The byte length</param>
        public override void WriteRaw(byte[] c, int e, int g)
        {
            try
            {
                buffer.sd(c, e, g);
            }
            catch (Exception ex)
            {
                // Any buffer failure becomes an IOException.
                ThrowWriteError(ex);
            }
        }

        /// <summary>
        /// Gets the length of memory stream.
        /// </summary>
        public override int Length()
        {
            // The buffer length is narrowed to int; larger sizes would wrap.
            int result = (int)buffer.n();
            return result;
        }

        /// <summary>
        /// Returns a byte array contains all data on the memory stream that has been written.
        /// </summary>
        public override byte[] ToArray()
        {
            byte[] result = buffer.S();
            return result;
        }

        /// <summary>
        /// Clears all data buffer of the memory stream.
        /// </summary>
        public override void Reset()
        {
            buffer.g();
        }
    }
}
