namespace kwo170n
{
	internal static class ConcatProxy
	{
		internal static string K<T0, T1>(T0 first, T1 second, int key, int check)
		{
			return string.Concat(first, second);
		}
	}
}
