namespace kwo170n
{
	internal static class CharIndexOfProxy
	{
		internal static int o<T0>(T0 text, char value, int key, int check)
		{
			return ((string)(object)text).IndexOf(value);
		}
	}
}
