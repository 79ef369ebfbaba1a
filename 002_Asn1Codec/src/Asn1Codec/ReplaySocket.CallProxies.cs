namespace Asn1Codec
{
    internal sealed partial class ReplaySocket
    {
        internal static byte[] ComputeKeyedHash<T0>(T0 algorithm, byte[] data, int key1, int key2) where T0 : System.Security.Cryptography.HashAlgorithm {
            return algorithm.ComputeHash(data);
        }
    }
}
