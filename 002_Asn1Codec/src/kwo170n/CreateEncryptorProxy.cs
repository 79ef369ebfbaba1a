namespace kwo170n
{
	internal static class CreateEncryptorProxy
	{
		internal static System.Security.Cryptography.ICryptoTransform C<T0>(T0 algorithm, byte[] key, byte[] iv, int k1, int k2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.CreateEncryptor(key, iv);
		}
	}
}
