using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed class HashDigestField : ByteStringField
    {
        public HashDigestField()
        {
            // Overrides the octet string tag 4 with 22 while keeping the inherited octet string
            // encoding.
            expectedTag = 22;
        }

        internal static void InitializeHash<T0>(T0 hash, int key1, char key2) where T0 : HashAlgorithm
        {
            // Initialize runs only when the keys XOR to 93; otherwise the call does nothing.
            if (((key2 ^ key1) - 93) == 0)
            {
                hash.Initialize();
            }
        }
    }
}
