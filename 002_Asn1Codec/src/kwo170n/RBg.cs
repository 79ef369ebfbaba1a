namespace kwo170n
{
	internal static class RBg
	{
		internal static char m<T0>(T0 text, int index, int key, int check)
		{
			return ((string)(object)text)[index];
		}
	}
}
