namespace Asn1Codec
{
    /// <summary>
    /// Converts bits to and from big-endian format.
    /// </summary>
    internal sealed class PrimaryBlockAccessor : BlockAccessor
    {
        /// <summary>
        /// Writes the 64-bit version of <paramref name="value"/>
        /// to <paramref name="buffer"/> starting at index <paramref name="offset"/>
        /// </summary>
        public override sealed void WriteBlock(long value, byte[] buffer, int offset, int bytes)
        {
            // Big-endian order puts the most significant of the written bytes at offset.
            PemEncodingHelper.WriteBigEndian(value, buffer, offset, bytes);
        }

        /// <summary>
        /// Reads a 64-bit integer at the given offset, using the
        /// specified number of bytes.
        /// </summary>
        public override sealed long ReadBlock(byte[] buffer, int offset, int bytes)
        {
            // Reads the bytes as big-endian, the counterpart of WriteBlock in this class.
            return PemEncodingHelper.ReadBigEndianValue(buffer, offset, bytes);
        }
    }
}
