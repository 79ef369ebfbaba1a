using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Rows gathered in memory under given columns (k adds one, its values in column order), read
    /// back as a result set from before the first row; values come back as they were added.
    /// </summary>
    internal class RowSetBuilder : IResultSet
    {
        private ColumnInfo[] columns;
        private ObjectList rows = new ObjectList();
        private int position = -1;

        public RowSetBuilder(ColumnInfo[] columns)
        {
            this.columns = columns;
        }

        public void k(ObjectList row)
        {
            rows.AddItem(row);
        }

        public bool Next()
        {
            if (position >= rows.GetCount() - 1)
            {
                position = rows.GetCount();
                return false;
            }
            position++;
            return true;
        }

        public bool Previous()
        {
            if (position <= 0)
            {
                position = -1;
                return false;
            }
            position--;
            return true;
        }

        public bool Absolute(int row)
        {
            if (row < 0 || row >= rows.GetCount())
            {
                return false;
            }
            position = row;
            return true;
        }

        public void Close()
        {
            rows = new ObjectList();
            position = -1;
        }

        public ColumnInfo[] GetMetadata()
        {
            return columns;
        }

        public int GetColumnCount()
        {
            return columns.Length;
        }

        public object GetValue(int column)
        {
            return ((ObjectList)rows.GetAt(position)).PeekAt(column);
        }

        public object GetValue(int column, int field)
        {
            return GetValue(column);
        }

        public int GetRowsAffected()
        {
            return -1;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }
    }
}
