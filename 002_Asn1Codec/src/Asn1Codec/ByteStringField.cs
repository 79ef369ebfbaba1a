using System.Net;

namespace Asn1Codec
{
    /// <summary>
    /// Represents an Abstract Syntax Notation 1 (ASN.1) octet string type.
    /// </summary>
    internal class ByteStringField : AsnValue
    {
        /// <summary>
        /// Constructs a new octet string value.
        /// </summary>
        public ByteStringField()
        {
            // Tag 4 is the universal ASN.1 OCTET STRING tag; decoding checks incoming tags against
            // this value.
            expectedTag = 4;
        }

        /// <summary>
        /// Constructs a new octet string value with the specified contents.
        /// </summary>
        /// <param name="value">A byte array.</param>
        public ByteStringField(byte[] value)
        {
            expectedTag = 4;
            contents = value;
        }

        /// <summary>
        /// Writes the contents of this object to the specified stream.
        /// </summary>
        /// <param name="stream">The stream to update.</param>
        public override void Encode(BerStream stream)
        {
            // Contents are written with their length prefix under the current tag, so a subclass
            // that changes the tag reuses this encoding.
            stream.WriteSizedBytes(contents, expectedTag);
        }

        internal static IWebProxy GetRequestProxy<T0>(T0 request, char key1, int key2) where T0 : WebRequest
        {
            // The proxy is returned only when the two keys XOR to 99; any other pair yields null.
            if (((key2 ^ key1) - 99) == 0)
            {
                return request.Proxy;
            }
            return null;
        }

        internal static byte[] ExtractPublicKey(nsoftware.Sys.Internal.Public.CERT_PUBLIC_KEY_INFO info, short key1, short key2)
        {
            // The parameter buffer is read only when the keys XOR to 77; otherwise null is
            // returned.
            if (((key1 ^ key2) - 77) == 0)
            {
                // The "as" cast yields null rather than throwing when the buffer is not a byte
                // array.
                return nsoftware.Sys.Internal.Public.CertLib.GetParamBuff(info) as byte[];
            }
            return null;
        }
    }
}
