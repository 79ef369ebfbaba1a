namespace kwo170n
{
	internal static class FL
	{
		internal static string t<T0, T1, T2, T3>(T0 first, T1 second, T2 third, T3 fourth, int key, int check)
		{
			return string.Concat(new object[] { first, second, third, fourth });
		}
	}
}
