namespace kwo170n
{
	internal static class ndF
	{
		internal static object T<T0>(T0 array, int key, int check)
		{
			return ((System.Array)(object)array).Clone();
		}
	}
}
