using System.Security.Cryptography;

namespace Asn1Codec
{
    internal sealed partial class HashDigestField
    {
        /// <summary>Call proxy: resets the hash algorithm.</summary>
        internal static void InitializeHash<T0>(T0 hash, int key1, char key2) where T0 : HashAlgorithm
        {
            hash.Initialize();
        }
    }
}
