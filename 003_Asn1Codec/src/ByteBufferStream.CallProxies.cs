namespace Asn1Codec
{
	internal sealed partial class ByteBufferStream
	{
		/// <summary>Call proxy: a decryptor of the algorithm with the key and IV.</summary>
		internal static System.Security.Cryptography.ICryptoTransform CreateDecryptorTransform<T>(T algorithm, byte[] key, byte[] iv, int key1, int key2) where T : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.CreateDecryptor(key, iv);
		}
	}
}
