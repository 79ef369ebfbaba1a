namespace kwo170n
{
	internal static class ListIndexOfProxy
	{
		internal static int w<T0, T1>(T1 list, T0 value, int key, int check) where T1 : System.Collections.ArrayList
		{
			return list.IndexOf(value);
		}
	}
}
