namespace SqlFunctions
{
    /// <summary>
    /// A connection that can be closed and handed back to its pool.
    /// </summary>
    internal interface IResettable
    {
        void Reset();
    }
}
