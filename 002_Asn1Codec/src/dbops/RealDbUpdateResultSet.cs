namespace dbops
{
    using EvdeFen.Sql;

    /// <summary>
    /// The result of a statement that returns no rows: only the count of rows it changed, or -1
    /// where the count is unknown.
    /// </summary>
    public class RealDbUpdateResultSet : IResultSet
    {
        private int _rowsAffected;

        public RealDbUpdateResultSet(int rowsAffected)
        {
            this._rowsAffected = rowsAffected;
        }

        public bool Next()
        {
            return false;
        }

        public bool Previous()
        {
            return false;
        }

        public bool Absolute(int row)
        {
            return false;
        }

        public void Close()
        {
        }

        public ColumnInfo[] GetMetadata()
        {
            return new ColumnInfo[0];
        }

        public int GetColumnCount()
        {
            return 0;
        }

        public object GetValue(int column)
        {
            throw new System.InvalidOperationException("The statement returned no rows.");
        }

        public object GetValue(int column, int field)
        {
            return GetValue(column);
        }

        public int GetRowsAffected()
        {
            return this._rowsAffected;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
    }
}
