namespace kwo170n
{
	internal static class aw
	{
		internal static System.Security.Cryptography.AsymmetricAlgorithm R<T0>(T0 publicKey, int key, int check)
		{
			return ((System.Security.Cryptography.X509Certificates.PublicKey)(object)publicKey).Key;
		}
	}
}
