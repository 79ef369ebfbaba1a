namespace Asn1Codec
{
	/// <summary>
	/// Call proxies of 003's classes: each is the one library call its callers show behind two key
	/// arguments that take no part in it.
	/// </summary>
	internal static class IdeaAlgorithm
	{
		/// <summary>The larger of the two.</summary>
		internal static int I(int first, int second, int key1, int key2)
		{
			return System.Math.Max(first, second);
		}
	}
}
