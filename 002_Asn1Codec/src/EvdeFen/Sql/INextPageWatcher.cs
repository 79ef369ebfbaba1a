namespace EvdeFen.Sql
{
    /// <summary>
    /// Told when a paged result set moves on to its next page.
    /// </summary>
    public interface INextPageWatcher
    {
        void OnNextPage();
    }
}
