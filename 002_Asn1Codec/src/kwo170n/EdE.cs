namespace kwo170n
{
	internal static class EdE
	{
		internal static string F<T0>(T0 text, int key, int check)
		{
			return ((string)(object)text).ToUpper();
		}
	}
}
