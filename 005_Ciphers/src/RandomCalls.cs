namespace Ciphers
{
	/// <summary>
	/// Call helper for a random number in a range.
	/// </summary>
	internal static class RandomCalls
	{
		internal static int p<T0>(T0 random, int minValue, int maxValue, int key1, int key2) where T0 : System.Random
		{
			return random.Next(minValue, maxValue);
		}
	}
}
