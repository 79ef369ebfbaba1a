namespace kwo170n
{
	internal static class jO
	{
		internal static string G<T0, T1, T2>(T0 text, T1 search, T2 replacement, int key, int check)
		{
			return ((string)(object)text).Replace((string)(object)search, (string)(object)replacement);
		}
	}
}
