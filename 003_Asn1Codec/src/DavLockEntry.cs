using System.Collections;

namespace Asn1Codec
{
	/// <summary>
	/// Call proxies of 003's classes: each is the one library call its callers show behind two key
	/// arguments that take no part in it.
	/// </summary>
	internal static class DavLockEntry
	{
		/// <summary>Adds the item to the list and gives its index.</summary>
		internal static int AddAndGetIndex<TList, TItem>(TList list, TItem item, int key1, int key2) where TList : ArrayList
		{
			return list.Add(item);
		}
	}
}
