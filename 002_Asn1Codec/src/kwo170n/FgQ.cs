namespace kwo170n
{
	internal static class FgQ
	{
		internal static System.Collections.IEnumerator R<T0>(T0 list, int key, int check) where T0 : System.Collections.ArrayList
		{
			return list.GetEnumerator();
		}
	}
}
