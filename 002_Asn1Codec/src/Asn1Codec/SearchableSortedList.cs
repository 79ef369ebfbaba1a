using System.Collections.Generic;

namespace Asn1Codec
{
	public class SearchableSortedList<TKey, TValue> : SortedList<TKey, TValue>
	{
		public SearchableSortedList(IComparer<TKey> comparer) : base(comparer)
		{
		}

		private int FindIndex(TKey key)
		{
			IList<TKey> list = Keys;
			IComparer<TKey> comparer = Comparer;
			int low = 0;
			int high = list.Count - 1;
			while (low < high)
			{
				int middle = (high + low) / 2;
				if (comparer.Compare(list[middle], key) < 0)
				{
					low = middle + 1;
				}
				else
				{
					high = middle;
				}
			}
			return low;
		}

		public TKey HigherKey(TKey key)
		{
			TKey result;
			if (Count == 0)
			{
				result = default(TKey);
			}
			else
			{
				int index = FindIndex(key);
				bool flag = Comparer.Compare(Keys[index], key) > 0;
				if (!flag)
				{
					index++;
				}
				result = ((index < Count) ? Keys[index] : default(TKey));
			}
			return result;
		}

		public TKey CeilingKey(TKey key)
		{
			TKey result;
			if (Count == 0)
			{
				result = default(TKey);
			}
			else
			{
				int index = FindIndex(key);
				bool flag = Comparer.Compare(Keys[index], key) >= 0;
				if (!flag)
				{
					index++;
				}
				result = ((index < Count) ? Keys[index] : default(TKey));
			}
			return result;
		}

		public TKey LowerKey(TKey key)
		{
			TKey result;
			if (Count == 0)
			{
				result = default(TKey);
			}
			else
			{
				int index = FindIndex(key);
				bool flag = Comparer.Compare(Keys[index], key) < 0;
				if (!flag)
				{
					index--;
				}
				result = ((index >= 0 && index < Count) ? Keys[index] : default(TKey));
			}
			return result;
		}
	}
}
