namespace Asn1Codec
{
	/// <summary>Call proxies of 003's classes: each is the one library call its callers show behind two key arguments that take no part in it.</summary>
	internal static class CryptoTransformFactory
	{
		/// <summary>An encryptor of the algorithm with the key and IV.</summary>
		internal static System.Security.Cryptography.ICryptoTransform a<T>(T algorithm, byte[] key, byte[] iv, int key1, int key2) where T : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.CreateEncryptor(key, iv);
		}
	}
}
