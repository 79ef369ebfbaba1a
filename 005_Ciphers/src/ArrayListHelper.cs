namespace Ciphers
{
	/// <summary>
	/// Call helpers that empty a list.
	/// </summary>
	internal static class ArrayListHelper
	{
		internal static void f<T0>(T0 list, int key1, int key2) where T0 : System.Collections.ArrayList
		{
			list.Clear();
		}

		internal static void Clear<T0>(T0 list, int key1, int key2) where T0 : System.Collections.ArrayList
		{
			list.Clear();
		}
	}
}
