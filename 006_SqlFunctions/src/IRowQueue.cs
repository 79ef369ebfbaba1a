using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Rows of a query handed over a page at a time: the rows read so far, the next page, the
    /// columns, and whether more pages remain (PagedQueryBase, QueryChain).
    /// </summary>
    internal interface IRowQueue
    {
        ExpressionList<Binding> GetPending();

        ExpressionList<Binding> GetCompleted();

        ColumnInfoCollection GetInfo();

        bool IsEmpty();

        void Enqueue();
    }
}
