namespace kwo170n
{
	internal static class StringEqualsProxy
	{
		internal static bool Q<T0, T1>(T0 left, T1 right, int key, int check)
		{
			return string.Equals((string)(object)left, (string)(object)right);
		}
	}
}
