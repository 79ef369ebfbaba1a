namespace kwo170n
{
	internal static class RvB
	{
		internal static string J<T0, T1, T2>(T0 first, T1 second, T2 third, int key, int check)
		{
			return string.Concat(first, second, third);
		}
	}
}
