namespace Ciphers
{
	/// <summary>
	/// Call helpers for the position of a character in a string.
	/// </summary>
	internal static class DotIndexFinder
	{
		internal static int f<T0>(T0 text, char c, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).IndexOf(c);
		}

		internal static int IndexOf<T0>(T0 text, char c, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).IndexOf(c);
		}

		internal static int IndexOfChar<T0>(T0 text, char c, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).IndexOf(c);
		}

		internal static int Find<T0>(T0 text, char c, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).IndexOf(c);
		}

		internal static int FindChar<T0>(T0 text, char c, int key1, int key2) where T0 : class
		{
			return ((string)(object)text).IndexOf(c);
		}
	}
}
