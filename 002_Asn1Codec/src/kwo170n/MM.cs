namespace kwo170n
{
	internal static class MM
	{
		internal static object E<T0>(T0 list, int index, int key, int check) where T0 : System.Collections.IList
		{
			return list[index];
		}
	}
}
