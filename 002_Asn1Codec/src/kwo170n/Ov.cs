namespace kwo170n
{
	internal static class Ov
	{
		internal static byte[] h<T0>(T0 algorithm, int key, int check) where T0 : System.Security.Cryptography.HashAlgorithm
		{
			return algorithm.Hash;
		}
	}
}
