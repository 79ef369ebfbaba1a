using System.Collections.Generic;

namespace Asn1Codec
{
	public class DefaultSortedMap<TKey, TValue> : SortedMap<TKey, TValue>
	{
		public DefaultSortedMap()
		{
		}

		public DefaultSortedMap(IDictionary<TKey, TValue> dictionary) : base(dictionary)
		{
		}

		public DefaultSortedMap(IComparer<TKey> comparer) : base(comparer)
		{
		}
	}
}
