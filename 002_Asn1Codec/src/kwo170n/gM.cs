namespace kwo170n
{
	internal static class gM
	{
		internal static object u<T0>(T0 list, int key, int check) where T0 : System.Collections.ArrayList
		{
			return list.Clone();
		}
	}
}
