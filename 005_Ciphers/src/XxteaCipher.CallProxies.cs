using System.Collections.Generic;

namespace Ciphers
{
	internal sealed partial class XxteaCipher
	{
		internal static void StoreSortedListEntry<T0, T1, T2>(T0 list, T1 key, T2 value, short token1, char token2) where T0 : System.Collections.SortedList
		{
			list[key] = value;
		}
			internal static int T<T0>(T0 version, int key1, int key2)
		{
			return ((System.Version)(object)version).Minor;
		}
}
}
