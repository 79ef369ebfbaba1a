using System;

namespace SqlFunctions
{
    /// <summary>
    /// Reads a byte array from the front; PacketReader takes its bytes from here.
    /// </summary>
    internal sealed class ByteReader
    {
        private byte[] data;
        private int position;

        public ByteReader(byte[] data)
        {
            this.data = data ?? new byte[0];
            this.position = 0;
        }

        /// <summary>
        /// The number of bytes not yet read.
        /// </summary>
        public int pp()
        {
            return data.Length - position;
        }

        /// <summary>
        /// The next byte as 0..255, or -1 at the end.
        /// </summary>
        public int pT()
        {
            if (position >= data.Length)
                return -1;
            return data[position++] & 0xFF;
        }

        /// <summary>
        /// Copies up to count bytes into buffer at offset; returns how many were copied, or -1 at the
        /// end.
        /// </summary>
        public int sO(byte[] buffer, int offset, int count)
        {
            if (position >= data.Length)
                return count == 0 ? 0 : -1;
            int n = Math.Min(count, data.Length - position);
            Buffer.BlockCopy(data, position, buffer, offset, n);
            position += n;
            return n;
        }
    }
}
