namespace nsoftware.core
{
	internal sealed partial class CHTTPContextWrapper
	{
		/// <summary>Call proxy: where the value first stands in the text (-1: nowhere).</summary>
		internal static int IndexOfString<T1, T2>(T1 text, T2 value, int key1, int key2) where T1 : class where T2 : class
		{
			return ((string)(object)text).IndexOf((string)(object)value, System.StringComparison.Ordinal);
		}

		/// <summary>Call proxy: the text without leading and trailing white space.</summary>
		internal static string TrimString<T0>(T0 text, char key1, int key2) where T0 : class
		{
			return ((string)(object)text).Trim();
		}
	}
}
