namespace kwo170n
{
	internal static class nOd
	{
		internal static byte[] h<T0>(T0 algorithm, byte[] data, int offset, int count, int key, int check) where T0 : System.Security.Cryptography.HashAlgorithm
		{
			return algorithm.ComputeHash(data, offset, count);
		}
	}
}
