using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class FeedRequestHandler
	{
		/// <summary>Call proxy: the algorithm's decryptor for the key and IV.</summary>
		internal static ICryptoTransform DecryptWith(SymmetricAlgorithm algorithm, byte[] key, byte[] iv, int key1, int key2)
		{
			return algorithm.CreateDecryptor(key, iv);
		}
	}
}
