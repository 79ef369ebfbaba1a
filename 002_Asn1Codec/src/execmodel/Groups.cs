/*
 * Keeps one accumulating row per GROUP BY key in a sorted map ordered by ColumnListComparer. A
 * shared sentinel key stands in whenever the key is null.
 */
using System.Collections.Generic;

using System.Diagnostics;



using Asn1Codec;

namespace execmodel
{
	/// <summary>
	/// Groups maps of key columns to accumulating rows for GROUP BY implementation
	/// </summary>
	public class Groups : DefaultSortedMap<ColumnList, IRow>
	{
        public Groups()
            : base(new ColumnListComparer())
		{
		}

		public void SetAccumulatingRow(ColumnList groupKey, IRow groupAccumulator)
		{
			// A null key is stored under the single PSEUDONULL instance.
			if (groupKey == null)
			{
				groupKey = PSEUDONULL;
			}
			// Only the first accumulator for a key is stored; later calls with the same key leave
			// it unchanged.
			if (!ContainsKey(groupKey))
			{
				Replace(groupKey, groupAccumulator);
			}
		}

		public IRow GetAccumulatingRow(ColumnList groupKey)
		{
			if (groupKey == null)
			{
				groupKey = PSEUDONULL;
			}
			Debug.Assert(ContainsKey(groupKey));
			return Get3(groupKey);
		}

		/** Column list to indicate '*' for GROUP BY key */
		private static ColumnList PSEUDONULL = new NullKeyColumnList();

		private sealed class NullKeyColumnList : ColumnList
		{
			public NullKeyColumnList()
				: base("pseudonull", null)
			{
			}

			public override int GetHashCode()
			{
				return 0;
			}
		}


		public class ColumnListComparer : IComparer<ColumnList>
		{
			public int Compare(ColumnList l1, ColumnList l2)
			{
				// Two nulls compare equal, and a null first list gives a large negative result.
				// Otherwise the comparison is delegated to CompareToList.
				return l1 == null ? l2 == null ? 0 : int.MinValue + 1 : l1.CompareToList(l2);
			}

		}
	}
}
