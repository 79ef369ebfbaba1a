namespace kwo170n
{
	internal sealed partial class RSn
	{
		internal static void x<T0>(T0 hash, int key, int check) where T0 : System.Security.Cryptography.HashAlgorithm
		{
			hash.Initialize();
		}
	}
}
