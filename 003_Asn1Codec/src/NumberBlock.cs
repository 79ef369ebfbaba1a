namespace Asn1Codec
{
	/// <summary>
	/// Call proxies of 003's classes: each is the one library call its callers show behind two key
	/// arguments that take no part in it.
	/// </summary>
	internal static class NumberBlock
	{
		/// <summary>The two values as text, one after the other.</summary>
		internal static string JoinPair<T1, T2>(T1 first, T2 second, int key1, int key2)
		{
			return string.Concat(first, second);
		}
	}
}
