namespace EvdeFen.Sql
{
    /// <summary>
    /// Rows returned by a data access: a cursor over the rows, their column metadata and values,
    /// and the count of rows a statement changed.
    /// </summary>
    public interface IResultSet
    {
        bool Next();

        bool Previous();

        bool Absolute(int row);

        void Close();

        ColumnInfo[] GetMetadata();

        int GetColumnCount();

        object GetValue(int column);

        object GetValue(int column, int field);

        int GetRowsAffected();

        void AddNextPageWatcher(INextPageWatcher watcher);
    }
}
