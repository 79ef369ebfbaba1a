namespace SqlFunctions
{
    /// <summary>
    /// The rows of one source table of a query, joined to the next table's node (PagedJoinQuery):
    /// paged and limited fetches, the join's pending rows, the result's columns and row count.
    /// </summary>
    internal interface QueryNode2
    {
        void ConfigurePaging(int limit, int offset, int maxRows, int pageSize);

        void Initialize(IBindingSource parent, int index, EvdeFen.Sql.ColumnInfo[] columns);

        ExpressionList<DataRow2> ProcessRows(ExpressionList<DataRow2> rows);

        ExpressionList<DataRow2> GetAllRows();

        DataRow2 PadRow(DataRow2 row);

        bool FetchAllRows(bool fromFirst);

        bool CanFetchMore();

        bool HasPendingRows(bool fromFirst);

        void CloseCurrent(bool closeNext);

        QueryBase AsBase();

        int GetResultCount();

        int GetColumnCount2();

        EvdeFen.Sql.ColumnInfo[] BuildColumnInfos();

        void SetPageWatcher(EvdeFen.Sql.INextPageWatcher watcher);
    }
}
