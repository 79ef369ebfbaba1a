namespace Asn1Codec
{
	internal sealed partial class Poly1305Mac
	{
		/// <summary>Call proxy: whether the text ends with the suffix.</summary>
		internal static bool EndsWithText<T1, T2>(T1 text, T2 suffix, int key1, int key2) where T1 : class where T2 : class
		{
			return ((string)(object)text).EndsWith((string)(object)suffix, System.StringComparison.Ordinal);
		}
	}
}
