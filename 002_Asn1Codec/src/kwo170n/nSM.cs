namespace kwo170n
{
	internal static class nSM
	{
		internal static void R<T0>(T0 algorithm, int keySize, int key, int check) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			algorithm.KeySize = keySize;
		}
	}
}
