namespace kwo170n
{
	internal static class StringSplitProxy
	{
		internal static string[] g<T0>(T0 text, char[] separators, int key, int check)
		{
			return ((string)(object)text).Split(separators);
		}
	}
}
