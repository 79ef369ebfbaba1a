namespace Asn1Codec
{
	internal static partial class TextSearch
	{
		/// <summary>The first index of value in text, -1 when absent.</summary>
		internal static int N<T0, T1>(T0 text, T1 value, short key1, short key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value, System.StringComparison.Ordinal);
		}

		/// <summary>The first index of value in text, -1 when absent.</summary>
		internal static int IndexOfText<T0, T1>(T0 text, T1 value, int key1, int key2)
		{
			return ((string)(object)text).IndexOf((string)(object)value, System.StringComparison.Ordinal);
		}
	}
}
