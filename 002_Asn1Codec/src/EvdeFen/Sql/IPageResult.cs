namespace EvdeFen.Sql
{
    /// <summary>
    /// A result set read page by page from its source.
    /// </summary>
    public interface IPageResult : IResultSet
    {
        bool SetIndexWithinPage(int row);

        void SetCacheSize(int size);

        int GetCacheSize();

        int GetRowsInPage();

        bool MoveToFirstPage();

        bool NextPage();

        bool IsPagingSupport();
    }
}
