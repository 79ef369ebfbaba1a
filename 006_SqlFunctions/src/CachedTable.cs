/*
 * Keeps an in-memory table as a name, an optional column list and a list of row bindings, and
 * wraps a PagedResultSet so that null reads are checked against a stored null marker. CachedTable
 * gets its columns at construction or through AddColumns. When it has none, GetColumnInfos builds
 * them from the first row's field names. CachedResultSet passes navigation, metadata and counts to
 * the wrapped result set and adds only the null check.
 */
namespace SqlFunctions
{
    using System;
    using EvdeFen.Sql;

    internal sealed class CachedTable
    {
        private string name;
        /// <summary>
        /// Null means no column list is known yet: GetColumnInfos then uses the first row instead,
        /// and AddColumns creates an empty collection on first use.
        /// </summary>
        private ColumnInfoCollection columns;
        /// <summary>
        /// Holds the list reference passed to the constructor, and AddRow appends to it directly.
        /// </summary>
        private ExpressionList<Binding> rows;
        internal static int[] ColumnOrder;

        public CachedTable(string name, ExpressionList<ColumnInfo> columns, ExpressionList<Binding> rows)
        {
            this.name = name;
            if (columns != null)
            {
                this.columns = new ColumnInfoCollection(columns.ToArray());
            }
            else
            {
                this.columns = null;
            }
            this.rows = rows;
        }

        /// <summary>
        /// Adds one column for each new name, using the name for both constructor arguments. Names
        /// already present are skipped, so a repeated list adds nothing. A null list leaves the
        /// columns unchanged, even when they are still null.
        /// </summary>
        public void AddColumns(ExpressionList<string> names)
        {
            if (names != null)
            {
                if (columns == null)
                {
                    columns = new ColumnInfoCollection();
                }
                bool added = false;
                using (ItemEnumerator<string> cursor = names.GetCursor())
                {
                    while (cursor.MoveNext())
                    {
                        string columnName = cursor.Current;
                        if (!columns.Contains(columnName))
                        {
                            columns.Add(new ColumnInfo(columnName, columnName));
                            added = true;
                        }
                    }
                }
                // The index is cleared only when at least one column was actually added.
                if (added)
                {
                    columns.ClearIndex();
                }
            }
        }

        public string GetName()
        {
            return name;
        }

        /// <summary>
        /// With no column list and no rows, this returns an empty array. With rows, it returns one
        /// column per field name of the first row, so a first row with fields id and name gives two
        /// columns; later rows are ignored.
        /// </summary>
        public ColumnInfo[] GetColumnInfos()
        {
            if (columns != null)
            {
                return columns.ToColumnArray();
            }
            ExpressionList<ColumnInfo> result = new ExpressionList<ColumnInfo>();
            if (rows.GetCount() > 0)
            {
                string[] names = rows.GetAt(0).GetNames();
                foreach (string columnName in names)
                {
                    result.Add(new ColumnInfo(columnName, columnName));
                }
            }
            return result.ToTypedArray(typeof(ColumnInfo));
        }

        /// <summary>
        /// Returns a new list that holds the same row objects. Callers can filter it without
        /// changing this table's list, but changes made to a row are seen by both.
        /// </summary>
        public ExpressionList<Binding> CopyRows()
        {
            ExpressionList<Binding> copy = new ExpressionList<Binding>();
            using (ItemEnumerator<Binding> cursor = rows.GetCursor())
            {
                while (cursor.MoveNext())
                {
                    copy.Add(cursor.Current);
                }
            }
            return copy;
        }

        public void AddRow(Binding row)
        {
            rows.Add(row);
        }
    }

    internal sealed class ColumnNotFoundException : Exception
    {
        public ColumnNotFoundException(string columnName)
            : base(ErrorFactory.f("The column [{0}] does not exist.", new object[] { columnName }))
        {
        }
    }

    internal sealed class CachedResultSet : IResultSet
    {
        private PagedResultSet results;

        public CachedResultSet(PagedResultSet results)
        {
            this.results = results;
        }

        public bool Previous()
        {
            return results.Previous();
        }

        public bool Next()
        {
            return results.Next();
        }

        public bool Absolute(int row)
        {
            return results.Absolute(row);
        }

        public void Close()
        {
            results.Close();
        }

        public ColumnInfo[] GetMetadata()
        {
            return results.GetMetadata();
        }

        public object GetValue(int index)
        {
            ColumnInfo column = results.GetMetadata()[index];
            return GetValue(index, column.GetDataType());
        }

        /// <summary>
        /// A null value is accepted only when the current row has a "null:" field for that column,
        /// as ExecuteInsert writes for SQL NULL. Without that field, the null is reported as a
        /// missing column.
        /// </summary>
        public object GetValue(int index, int dataType)
        {
            object value = results.GetValue(index, dataType);
            if (value == null)
            {
                EnsureStoredNull(index);
            }
            return value;
        }

        public int GetColumnCount()
        {
            return results.GetColumnCount();
        }

        public int GetRowsAffected()
        {
            return results.GetRowsAffected();
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
            results.AddNextPageWatcher(watcher);
        }

        private void EnsureStoredNull(int index)
        {
            Binding row = results.GetCurrentRow();
            ColumnInfo[] columns = results.GetMetadata();
            ColumnInfo column = columns[index];
            string columnName = column.GetColumnName();
            if (row.GetString("null:" + columnName) == null)
            {
                throw new ColumnNotFoundException(columnName);
            }
        }
    }
}
