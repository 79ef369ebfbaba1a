using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Represents an Abstract Syntax Notation 1 (ASN.1) string type with tag 12.
    /// </summary>
    internal sealed partial class SymmetricKeyField : AsnValue
    {
        /// <summary>
        /// Constructs a new value.
        /// </summary>
        public SymmetricKeyField()
        {
            // Tag 12 is the universal ASN.1 UTF8String tag, although the contents are held as raw
            // bytes.
            expectedTag = 12;
        }

        /// <summary>
        /// Constructs a new value with the specified contents.
        /// </summary>
        /// <param name="value">A byte array.</param>
        public SymmetricKeyField(byte[] value)
        {
            expectedTag = 12;
            contents = value;
        }

        /// <summary>
        /// Writes the contents of this object to the specified stream.
        /// </summary>
        /// <param name="stream">The stream to update.</param>
        public override void Encode(BerStream stream)
        {
            stream.WriteSizedBytes(contents, expectedTag);
        }

    }
}
