namespace kwo170n
{
	internal static class HY
	{
		internal static int f<T0, T1>(T0 left, T1 right, int key, int check)
		{
			return string.CompareOrdinal((string)(object)left, (string)(object)right);
		}
	}
}
