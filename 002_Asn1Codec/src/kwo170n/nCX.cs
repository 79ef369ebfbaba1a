namespace kwo170n
{
	internal static class nCX
	{
		internal static void R<T0>(T0 algorithm, System.Security.Cryptography.PaddingMode padding, int key, int check) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			algorithm.Padding = padding;
		}
	}
}
