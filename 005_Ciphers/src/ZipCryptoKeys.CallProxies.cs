
namespace Ciphers
{
	internal sealed partial class ZipCryptoKeys
	{
        internal static int GetHashLength<T0>(T0 hash, int key1, int key2) where T0 : System.Security.Cryptography.HashAlgorithm
        {
            return hash.HashSize;
        }
	}
}
