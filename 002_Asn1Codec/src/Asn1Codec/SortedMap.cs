using System.Collections.Generic;

namespace Asn1Codec
{
	public class SortedMap<TKey, TValue> : SortedDictionary<TKey, TValue>
	{
		public SortedMap()
		{
		}

		public SortedMap(IDictionary<TKey, TValue> dictionary) : base(dictionary)
		{
		}

		public SortedMap(IComparer<TKey> comparer) : base(comparer)
		{
		}

		public void Replace(TKey key, TValue value)
		{
			base.Remove(key);
			base.Add(key, value);
		}

		public TValue Get3(TKey key)
		{
			return base[key];
		}

		public int Size2()
		{
			return base.Keys.Count;
		}
	}
}
