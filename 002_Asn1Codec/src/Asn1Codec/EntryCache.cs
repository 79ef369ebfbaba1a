using EvdeFen.Functions;

namespace Asn1Codec
{
	/// <summary>
	/// Size-limited cache of entries keyed by their decoded key; every public access runs under the
	/// one lock object.
	/// </summary>
	internal sealed partial class EntryCache
	{
		public EntryCache()
		{
			EntryCache z = this;
			MultipleResultSet.ValueHolder __ = new MultipleResultSet.ValueHolder();
			z.lockHolder = __;
			z.entries = new System.Collections.Hashtable();
			object obj = new object();
			z.lockHolder.Value = obj;
			z.capacity = MaxEntries;
		}

		public int GetCapacity()
		{
			return capacity;
		}

		public void SetCapacity(int c)
		{
			capacity = c;
		}

		public void Add(CacheEntry c)
		{
			object syncRoot;
			ItemForwarder.EnterLock<object>(syncRoot = lockHolder.Value, 'A', 41);
			try
			{
				// A second entry with the same key replaces the first rather than adding to the
				// count.
				SocketHelper.S(entries, c.GetKey(), c);
				// Eviction runs only once the count exceeds capacity, so the cache can briefly
				// hold capacity + 1 entries.
				bool flag = SocketHelper.h(entries) <= capacity;
				if (!flag)
				{
					RemoveStale();
				}
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 13, 5);
			}
		}

		public CacheEntry Find(byte[] c)
		{
			object syncRoot;
			ItemForwarder.EnterLock<object>(syncRoot = lockHolder.Value, 'ǒ', 442);
			CacheEntry result;
			try
			{
				string key = CacheEntry.DecodeKey(c);
				object obj = (CacheEntry)SocketHelper.g(entries, key);
				if (obj != null)
				{
					// Stale entries are dropped on lookup, so a hit always returns a fresh entry.
					bool flag = !((CacheEntry)obj).IsFresh();
					if (flag)
					{
						SocketHelper.S(entries, key, null);
						obj = null;
					}
				}
				result = (obj as CacheEntry);
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 955, 947);
			}
			return result;
		}

		/// <summary>
		/// Called with the lock held. Keys to delete are collected first and removed after the
		/// scan, because changing the table while enumerating it would break the enumerator.
		/// </summary>
		private void RemoveStale()
		{
			object obj = null;
			System.Collections.IEnumerator keys = (System.Collections.IEnumerator)SocketHelper.S(entries);
			EntryList expired = new EntryList();
			while (keys.MoveNext())
			{
				string text = (string)keys.Current;
				object obj3 = (CacheEntry)SocketHelper.g(entries, text);
				bool flag = ((CacheEntry)obj3).IsFresh();
				if (!flag)
				{
					SIGN.AddToList<System.Collections.ArrayList, object>(expired, text, 199, 'Ñ');
				}
				// Tracks the single oldest entry; it is evicted even if still fresh, so each
				// overflow frees at least one slot.
				flag = !((CacheEntry)obj3).IsOlderThan((CacheEntry)obj);
				if (!flag)
				{
					obj = (obj3 as CacheEntry);
				}
			}
			bool flag2 = obj != null;
			if (flag2)
			{
				SocketHelper.S(entries, ((CacheEntry)obj).GetKey(), null);
			}
			for (int i = 0; i < expired.GetCount(); i++)
			{
				SocketHelper.S(entries, (string)expired.PeekItem(i), null);
			}
		}

		private System.Collections.Hashtable entries;

		public const int MaxEntries = 200;

		private int capacity;

		private MultipleResultSet.ValueHolder lockHolder;

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct WordBuffer
		{
			internal uint[] words;

			internal int used;
		}
	}
}
