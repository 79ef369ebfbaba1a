namespace Asn1Codec
{
    /// <summary>
    /// The page cache of a paged result set (006's twin is PageCache): keeps at most the
    /// configured number of pages loaded (MaxCachePageCount, 5 by default), releasing the oldest
    /// first; indices never shift because released pages stay in the list. Its callers name
    /// AddPage Q, the page count and a page P, the limit J (set) and h (get), and the number of
    /// released pages F.
    /// </summary>
    internal partial class RowCursor
    {
        private int maxPages;

        private int released;

        private TypedList<ItemEntry> pages;

        public RowCursor()
        {
            maxPages = AppConfig.ConfigReader.GetConfigAsInteger(EvdeFen.Sql.DbOptions.MaxCachePageCount, 5);
            pages = new TypedList<ItemEntry>();
            released = 0;
        }

        internal int F()
        {
            return released;
        }

        internal void J(int maxPages)
        {
            this.maxPages = maxPages;
            ReleasePages();
        }

        internal int h()
        {
            return maxPages;
        }

        internal void Q(ItemEntry page)
        {
            pages.Add(page);
            ReleasePages();
        }

        internal ItemEntry P(int index)
        {
            return pages.Get(index);
        }

        internal int P()
        {
            return pages.GetCount();
        }

        /// <summary>
        /// A limit of zero or below keeps every page; 7 pages with a limit of 5 release pages 0
        /// and 1.
        /// </summary>
        private void ReleasePages()
        {
            if (maxPages <= 0)
            {
                return;
            }
            int next = released;
            while (next < P() - maxPages)
            {
                pages.Get(next).ReleasePage();
                released = ++next;
            }
        }
    }
}
