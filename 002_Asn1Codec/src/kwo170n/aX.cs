namespace kwo170n
{
	internal static class aX
	{
		internal static void t<T0>(T0 algorithm, byte[] iv, int key, int check) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			algorithm.IV = iv;
		}
	}
}
