namespace Asn1Codec
{
	internal sealed partial class StringFinder
	{
		/// <summary>Call proxy: the index of the last occurrence of value (-1 when there is none).</summary>
		internal static int LastIndexOf<T0, T1>(T0 text, T1 value, char key1, int key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).LastIndexOf((string)(object)value, System.StringComparison.Ordinal);
		}
	}
}
