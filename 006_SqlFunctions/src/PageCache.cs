/*
 * Keeps pages in insertion order and evicts the oldest beyond a maximum count. The limit is read
 * from MaxCachePageCount, with 5 as the fallback. Evicted pages stay in the list.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal sealed class PageCache {
		public PageCache() {
			maxPages = MySqlDbOptions.Config.GetConfigAsInteger(DbOptions.MaxCachePageCount, 5);
			pages = new ExpressionList<CacheEntry>();
			evicted = 0;
		}

		public int GetEvictedCount() {
			return evicted;
		}

		public void SetMaxPageCount(int maxPages) {
			this.maxPages = maxPages;
			EvictPages();
		}

		public int GetMaxPageCount() {
			return maxPages;
		}

		public void AddPage(CacheEntry page) {
			pages.Add(page);
			EvictPages();
		}

		public CacheEntry GetPage(int pn) {
			CacheEntry page = pages.GetAt(pn);
			return page;
		}

		public int GetPageCount() {
			int n = pages.GetCount();
			return n;
		}

		/// <summary>
		/// A limit of zero or less disables eviction. Example: 7 pages with limit 5 evict indexes 0
		/// and 1, and evicted becomes 2.
		/// </summary>
		void EvictPages() {
			if (maxPages <= 0) {
				return;
			}

			int num = evicted;
			while (num < GetPageCount() - maxPages) {
				pages.GetAt(num).Evict();
				evicted = ++num;
			}
		}

		int maxPages;
		int evicted;
		ExpressionList<CacheEntry> pages;
	}

	internal abstract class CacheEntry {
		public abstract void Evict();
		public abstract int GetSize();
	}
}
