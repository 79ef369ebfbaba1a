namespace kwo170n
{
	internal static class aR
	{
		internal static int h<T0>(T0 text, int key, int check)
		{
			return ((string)(object)text).Length;
		}

		internal static int O<T0>(T0 list, int key, int check) where T0 : System.Collections.ICollection
		{
			return list.Count;
		}
	}
}
