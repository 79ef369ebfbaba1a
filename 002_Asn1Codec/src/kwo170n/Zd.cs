namespace kwo170n
{
	internal static class Zd
	{
		internal static double i<T0>(T0 random, int key, int check) where T0 : System.Random
		{
			return random.NextDouble();
		}
	}
}
