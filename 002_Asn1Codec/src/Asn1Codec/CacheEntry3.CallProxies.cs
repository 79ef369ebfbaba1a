namespace Asn1Codec
{
    public partial class CacheEntry3
    {
        internal static byte[] ComputeHash<T0>(T0 algorithm, char key1, int key2) where T0 : System.Security.Cryptography.HashAlgorithm
        {
            return algorithm.Hash;
        }
    }
}
