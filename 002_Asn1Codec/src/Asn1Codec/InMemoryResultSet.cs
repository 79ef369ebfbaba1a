using System;
using System.Collections;
using Asn1Codec;
using EvdeFen.Functions;
using EvdeFen.Sql;

namespace Asn1Codec
{
    /// <summary>
    /// Forward and backward cursor over rows held in memory. The position starts at -1, before the
    /// first row.
    /// </summary>
    public class InMemoryResultSet : IResultSet
    {
        private CachedResultTable.EntryState state;

        public InMemoryResultSet(ColumnInfo[] columns)
        {
            state = new CachedResultTable.EntryState();
            state.Entries = new TypedList<ObjectStack2>();
            state.Count = -1;
            state.Columns = columns;
            state.Owner = SqlValueConverter.Default;
        }

        public void AddRow(ObjectStack2 row)
        {
            state.Entries.Add(row);
        }

        public bool Previous()
        {
            if (state.Count == 0)
            {
                return false;
            }

            state.Count = state.Count - 1;
            return true;
        }

        public bool Next()
        {
            // Stops on the last row. With no rows, -1 equals count - 1, so Next returns false at
            // once.
            if (state.Count == state.Entries.GetCount() - 1)
            {
                return false;
            }

            state.Count = state.Count + 1;
            return true;
        }

        /// <summary>
        /// Only checks the index against the current position. The cursor does not move.
        /// </summary>
        public bool Absolute(int row)
        {
            return row >= 0 && row < state.Count;
        }

        /// <summary>
        /// Discards all rows and moves back before the start. The column metadata is kept.
        /// </summary>
        public void Close()
        {
            state.Count = -1;
            state.Entries = new TypedList<ObjectStack2>();
        }

        public ColumnInfo[] GetMetadata()
        {
            return state.Columns;
        }

        public object GetValue(int column)
        {
            return state.Entries.Get(state.Count).ReadAt(column);
        }

        public object GetValue(int column, int type)
        {
            object value = state.Entries.Get(state.Count).ReadAt(column);
            if (value == null)
            {
                return value;
            }

            // No conversion when the requested type is already the column's type. Otherwise the
            // value is converted from its string form using the column's scale.
            if (type == state.Columns[column].GetDataType())
            {
                return value;
            }

            int scale = state.Columns[column].GetScale();
            return state.Owner.ConvertValue(ValueHelper2.ConvertToString<object>(value, 'Ż', 351), type, scale);
        }

        public int GetColumnCount()
        {
            return state.Entries.Get(state.Count).GetCount();
        }

        /// <summary>
        /// -1 tells callers that this set does not come from a statement that changes rows.
        /// </summary>
        public int GetRowsAffected()
        {
            return -1;
        }

        public void AddNextPageWatcher(INextPageWatcher watcher)
        {
        }

        internal sealed class ColumnHolder
        {
            internal SqlCollection<SqlColumn> Columns;

            internal ColumnHolder()
            {
            }
        }
    }
}
