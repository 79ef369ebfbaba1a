using System.Security.Cryptography;

namespace Asn1Codec
{
    /// <summary>
    /// Represents an Abstract Syntax Notation 1 (ASN.1) string type with tag 12.
    /// </summary>
    internal sealed class SymmetricKeyField : AsnValue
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

        internal static byte[] GetCipherParameter<T0>(T0 algorithm, short key1, int key2) where T0 : SymmetricAlgorithm
        {
            // The key pair selects the result: XOR 64 returns the key, XOR 63 the IV, and anything
            // else null.
            switch ((key1 ^ key2) - 63)
            {
                case 1:
                    // Returns the algorithm's Key property as it stands; nothing is copied here.
                    return algorithm.Key;
                case 0:
                    return algorithm.IV;
                default:
                    return null;
            }
        }
    }
}
