/*
 * Reuses the inherited byte-string encoding, written under tag 22 instead of 4.
 */
using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed partial class HashDigestField : ByteStringField
    {
        public HashDigestField()
        {
            expectedTag = 22;
        }
    }
}
