namespace Asn1Codec
{
	internal sealed partial class ArticleInfo
	{
		/// <summary>Call proxy: the index of value in the text from start on (-1 when there is none).</summary>
		internal static int FindIndex<T0, T1>(T0 text, T1 value, int start, char key1, char key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value, start, System.StringComparison.Ordinal);
		}
	}
}
