namespace kwo170n
{
	internal static class SE
	{
		internal static string V<T0>(T0 text, int key, int check)
		{
			return ((string)(object)text).Trim();
		}
	}
}
