using System.IO;

namespace SqlFunctions
{
    /// <summary>
    /// A StreamWrapper that reads from a MemoryStream over a byte array.
    /// </summary>
	internal sealed class MemoryInputStream : StreamWrapper
	{
        /// <summary>
        /// MemoryStream uses the caller's array without copying it, so later changes to that array
        /// show through in reads.
        /// </summary>
        internal MemoryInputStream(byte[] buffer)
            : base(new MemoryStream(buffer))
        {
        }

        /// <summary>
        /// Reads only bytes index to index + count - 1 of the array.
        /// </summary>
        internal MemoryInputStream(byte[] buffer, int index, int count)
            : base(new MemoryStream(buffer, index, count))
        {
        }
	}
}
