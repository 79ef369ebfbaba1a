using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class SymmetricKeyField
	{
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
