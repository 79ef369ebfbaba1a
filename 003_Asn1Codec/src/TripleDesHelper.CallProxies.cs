namespace Asn1Codec
{
	internal sealed partial class TripleDesHelper
	{
		/// <summary>Call proxy: whether the text starts with the prefix.</summary>
		internal static bool MatchStrings<T1, T2>(T1 text, T2 prefix, int key1, int key2) where T1 : class where T2 : class
		{
			return ((string)(object)text).StartsWith((string)(object)prefix, System.StringComparison.Ordinal);
		}
	}
}
