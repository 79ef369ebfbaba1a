namespace kwo170n
{
	internal static class QY
	{
		internal static System.Security.Cryptography.ICryptoTransform Q<T0>(T0 algorithm, int key, int check) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.CreateEncryptor();
		}
	}
}
