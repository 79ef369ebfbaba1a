namespace Ciphers
{
	/// <summary>
	/// Call helper for a random index below a bound.
	/// </summary>
	internal static class RandomPicker
	{
		internal static int NextIndex<T0>(T0 random, int maxValue, int key1, int key2) where T0 : System.Random
		{
			return random.Next(maxValue);
		}
	}
}
