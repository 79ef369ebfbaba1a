namespace kwo170n
{
	internal static class RXu
	{
		internal static bool K<T0, T1>(T0 list, T1 value, int key, int check) where T0 : System.Collections.ArrayList
		{
			return list.Contains(value);
		}
	}
}
