namespace Asn1Codec
{
    /// <summary>
    /// Converts bits to and from little-endian format.
    /// </summary>
    internal sealed class SecondaryBlockAccessor : BlockAccessor
    {
        /// <summary>
        /// Writes the 64-bit version of <paramref name="value"/>
        /// to <paramref name="buffer"/> starting at index <paramref name="offset"/>
        /// </summary>
        public override sealed void WriteBlock(long value, byte[] buffer, int offset, int bytes)
        {
            // Little-endian order puts the least significant byte at offset.
            PemEncodingHelper.WriteLittleEndian(value, buffer, offset, bytes);
        }
        /// <summary>
        /// Reads a 64-bit integer at the given offset, using the
        /// specified number of bytes.
        /// </summary>
        public override sealed long ReadBlock(byte[] buffer, int offset, int bytes)
        {
            // Must decode in the same byte order that WriteBlock uses, or values read back will
            // differ from what was written.
            return PemEncodingHelper.ReadLastBytesValue(buffer, offset, bytes);
        }
    }
}
