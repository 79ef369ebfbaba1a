namespace kwo170n
{
	internal static class RXH
	{
		internal static void a<T0>(T0 list, int key, int check) where T0 : System.Collections.ArrayList
		{
			list.Clear();
		}
	}
}
