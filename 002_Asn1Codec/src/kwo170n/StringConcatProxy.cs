namespace kwo170n
{
	internal static class StringConcatProxy
	{
		internal static string K<T0, T1, T2>(T0 first, T1 second, T2 third, int key, int check)
		{
			return string.Concat(first, second, third);
		}

		internal static string Q<T0>(T0 first, T0 second, T0 third, int key, int check)
		{
			return string.Concat(first, second, third);
		}
	}
}
