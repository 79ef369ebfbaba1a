namespace EvdeFen.Sql
{
    /// <summary>
    /// How much of a query a data source evaluated itself: none of it, all of it, or part of it
    /// (the rest is left to the client-side engine).
    /// </summary>
    public enum ResultInfo
    {
        None,
        Complete,
        Partial
    }
}
