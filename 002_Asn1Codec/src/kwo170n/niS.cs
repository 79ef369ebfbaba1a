namespace kwo170n
{
	internal static class niS
	{
		internal static void n<T0>(T0 random, byte[] data, int key, int check) where T0 : System.Security.Cryptography.RandomNumberGenerator
		{
			random.GetBytes(data);
		}
	}
}
