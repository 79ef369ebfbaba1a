namespace Asn1Codec
{
    /// <summary>
    /// Represents an Abstract Syntax Notation 1 (ASN.1) bit string type.
    /// </summary>
    internal class RawByteField : AsnValue
    {
        /// <summary>
        /// Constructs a new bit string value.
        /// </summary>
        public RawByteField()
        {
            // Tag 3 is the universal ASN.1 BIT STRING tag.
            expectedTag = 3;
        }

        /// <summary>
        /// Constructs a new bit string value with the specified contents.
        /// </summary>
        /// <param name="value">A byte array.</param>
        public RawByteField(byte[] value)
        {
            expectedTag = 3;
            contents = value;
        }

        /// <summary>
        /// Writes the contents of this object to the specified stream.
        /// </summary>
        /// <param name="stream">The stream to update.</param>
        public override void Encode(BerStream stream)
        {
            // Bit strings go through a checked writer rather than the plain sized-bytes writer
            // used by octet strings.
            stream.WriteBitStringChecked(contents, expectedTag);
        }
    }
}
