namespace kwo170n
{
	internal static class ComputeHashProxy
	{
		internal static byte[] t<T0>(T0 algorithm, byte[] data, int key, int check) where T0 : System.Security.Cryptography.HashAlgorithm
		{
			return algorithm.ComputeHash(data);
		}
	}
}
