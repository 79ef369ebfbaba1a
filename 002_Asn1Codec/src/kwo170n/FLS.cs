using System.Collections;

namespace kwo170n
{
	internal static class FLS
	{
		internal static void K<T0>(T0 table, int key, int check) where T0 : Hashtable
		{
			table.Clear();
		}
	}
}
