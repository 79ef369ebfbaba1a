namespace kwo170n
{
	internal static partial class StringIndexOfProxy
	{
		internal static int V<T0>(T0 text, char value, int key, int check)
		{
			return ((string)(object)text).IndexOf(value);
		}
	}
}
