/*
 * Supports editing the current row of a result set and writing the edit back to one table. The
 * cursor is only a row index; SetValue collects edits in a pending CachedRow. UpdateRow sends an
 * UPDATE that sets the edited columns and matches the table's key columns. On success, RefreshRow
 * reads the row again with a SELECT and stores it in a RowCache2 under the current index.
 * GetColumnValue reads from that cached row when one exists and otherwise from the live result
 * set. Each SQL string uses ? placeholders whose order must match its parameter collection: edited
 * values in result-column order, then key values in table-column order.
 */
using System;
using System.Collections;
using Asn1Codec;
using EvdeFen.Functions;
using EvdeFen.Sql;

namespace Asn1Codec
{
    public class UpdatableResultSet
    {
        /// <summary>
        /// Thrown when one of the table's key columns cannot be found by name among the result
        /// columns, so the row cannot be addressed by its key.
        /// </summary>
        private const string NotUpdatableMessage = "The Result Set is not updatable. The result must be created with ResultSet.CONCUR_UPDATABLE. The primary keys are required and the query must contains only one table without functions and must select all primary keys from that table.";

        /// <summary>
        /// Count is the current row index, Binder the row cache (created on first refresh) and
        /// Reader the pending edit row; all methods below share these fields.
        /// </summary>
        private MelmeTro.pub.api_metadata_rst.QueryHolder state;

        public UpdatableResultSet(ApiServerConnectionBase connection, IResultSet results)
        {
            state = new MelmeTro.pub.api_metadata_rst.QueryHolder();
            state.Converter = new ValueTypeConverter();
            state.Context = connection;
            state.Results = results;
            // Starting at -1 makes the first MoveNext land on row 0.
            state.Count = -1;
        }

        /// <summary>
        /// Resets the position and also discards both the cache and any pending edits.
        /// </summary>
        public void Reset()
        {
            state.Count = -1;
            state.Binder = null;
            state.Reader = null;
        }

        /// <summary>
        /// Only moves the index; the underlying result set is not advanced here.
        /// </summary>
        public void MoveNext()
        {
            state.Count = state.Count + 1;
        }

        public void MovePrevious()
        {
            state.Count = state.Count - 1;
        }

        public void SeekRow(int index)
        {
            // The index is stored as given, with no range check.
            state.Count = index;
        }

        public int GetRowIndex()
        {
            return state.Count;
        }

        public bool IsCached()
        {
            // True only when a cache exists and holds an entry for the current index.
            return state.Binder != null && state.Binder.ContainsRow(state.Count);
        }

        /// <summary>
        /// Drops pending edits without writing them.
        /// </summary>
        public void ClearRow()
        {
            state.Reader = null;
        }

        public void SetValue(int index, object value)
        {
            // The pending row is created on the first SetValue, sized to the result column count.
            // If metadata is null or GetMetadata throws, the row has zero slots and every later
            // SetValue is ignored.
            if (state.Reader == null)
            {
                ColumnInfo[] metadata = null;
                try
                {
                    metadata = state.Results.GetMetadata();
                }
                catch (Exception)
                {
                }

                int count = metadata == null ? 0 : metadata.Length;
                state.Reader = new CachedRow(null, new object[count]);
            }

            // Index is zero-based over the result columns; CachedRow ignores out-of-range indexes.
            state.Reader.SetValue(index, value);
        }

        public void UpdateRow(SqlTable table)
        {
            // Does nothing if nothing was edited or no table was given.
            CachedRow row = GetPendingRow();
            if (row == null || table == null)
            {
                return;
            }

            ColumnInfo[] columns = state.Context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            string sql = BuildUpdateSql(table.GetName(), columns, state.Results.GetMetadata(), GetPendingRow());
            BaseDataStatement statement = new CacheStatementFactory().CreateStatement(state.Context, 1, sql);
            // Parameters are built in the same order as the placeholders in the UPDATE text.
            QueryParameterCollection parameters = BuildUpdateParameters(row, columns, state.Results.GetMetadata());
            IResultSet result = statement.ExecuteQuery2(parameters);
            // Refreshing and clearing happen only when at least one row changed. Otherwise the
            // pending edits stay in place, so a later UpdateRow can send them again.
            if (result != null && result.GetRowsAffected() > 0)
            {
                // The pending row is passed so that an edited key value is used to find the
                // updated row.
                RefreshRow(table, row);
                ClearRow();
            }

            // Result and statement are closed whether or not the update affected rows, and close
            // errors are swallowed.
            try
            {
                if (result != null)
                {
                    result.Close();
                }
            }
            catch (Exception)
            {
            }

            try
            {
                if (statement != null)
                {
                    statement.CloseResources();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the current row again by its key and replaces the cache entry for the current
        /// index. Without a table it returns and changes nothing.
        /// </summary>
        public void RefreshRow(SqlTable table, CachedRow row)
        {
            if (null == table)
            {
                return;
            }

            ColumnInfo[] columns = state.Context.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            ColumnInfo[] metadata = state.Results.GetMetadata();
            string sql = BuildSelectSql(table.GetName(), columns, metadata);
            BaseDataStatement statement = new CacheStatementFactory().CreateStatement(state.Context, 1, sql);
            QueryParameterCollection parameters = BuildSelectParameters(row, columns, metadata);
            IResultSet result = statement.ExecuteQuery2(parameters);
            try
            {
                // A match caches all result columns in metadata order. No match removes the cache
                // entry, so later reads fall back to the live result set.
                if (result.Next())
                {
                    int count = metadata == null ? 0 : metadata.Length;
                    object[] values = new object[count];
                    for (int i = 0; i < count; i++)
                    {
                        values[i] = result.GetValue(i);
                    }

                    CacheRow(values);
                }
                else
                {
                    RemoveCachedRow();
                }
            }
            finally
            {
                // Cleanup runs even if reading the row throws; close failures are swallowed so
                // they cannot hide the original outcome.
                try
                {
                    if (result != null)
                    {
                        result.Close();
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    if (statement != null)
                    {
                        statement.CloseResources();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns null when the current index has no cached row.
        /// </summary>
        public CachedRow GetCachedRow()
        {
            if (IsCached())
            {
                return state.Binder.GetRow(state.Count);
            }

            return null;
        }

        /// <summary>
        /// Prefers the cached copy of the current row over the live result set; any read error
        /// yields null instead of an exception.
        /// </summary>
        private object GetColumnValue(int index, int type)
        {
            object value = null;
            if (IsCached())
            {
                CachedRow row = GetCachedRow();
                try
                {
                    value = row.GetValue(index, type);
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    value = state.Results.GetValue(index, type);
                }
                catch (Exception)
                {
                }
            }

            return value;
        }

        /// <summary>
        /// Stores the row under the current index, replacing any earlier entry.
        /// </summary>
        private void CacheRow(object[] values)
        {
            if (state.Binder == null)
            {
                state.Binder = new RowCache2();
            }

            state.Binder.SetRow(state.Count, values);
        }

        private void RemoveCachedRow()
        {
            if (state.Binder != null)
            {
                state.Binder.RemoveRow(state.Count);
            }
        }

        private CachedRow GetPendingRow()
        {
            return state.Reader;
        }

        /// <summary>
        /// Worked example: result columns [id, name, age], only name edited, table key id. This
        /// gives parameter 1 = the new name and parameter 2 = the id. That matches "UPDATE t SET
        /// name = ? WHERE (id = ?)".
        /// </summary>
        private QueryParameterCollection BuildUpdateParameters(CachedRow row, ColumnInfo[] columns, ColumnInfo[] metadata)
        {
            QueryParameterCollection parameters = new QueryParameterCollection();
            // Numbering starts at 1 and is shared across both loops, so key parameters continue
            // after the SET parameters.
            int number = 1;
            for (int i = 0; i < metadata.Length; i++)
            {
                if (row.HasValue(i))
                {
                    // -99 returns the stored value without type conversion.
                    object value = row.GetValue(i, -99);
                    parameters.Add(new QueryParameter(ColumnVisitor.ConcatToString<object, object>("@", (object)number++, 674, 750), metadata[i].GetDataType(), value));
                }
            }

            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                if (column.GetIsKey())
                {
                    // The key is looked up by name, case-insensitively, among the result columns.
                    int index = FindColumnIndex(metadata, column.GetColumnName());
                    if (index == -1)
                    {
                        throw ErrorFactory2.CreateException("", ErrorFactory2.Localize(NotUpdatableMessage, new object[0]), new object[0]);
                    }

                    // The key value comes from the cached or live row, not the pending edits, so
                    // the WHERE clause matches the row as it is currently stored.
                    parameters.Add(new QueryParameter(ColumnVisitor.ConcatToString<object, object>("@", (object)number++, 855, 795), column.GetDataType(), GetColumnValue(index, -99)));
                }
            }

            return parameters;
        }

        /// <summary>
        /// Builds one parameter per key column, in table-column order, to match BuildSelectSql's
        /// placeholders.
        /// </summary>
        private QueryParameterCollection BuildSelectParameters(CachedRow row, ColumnInfo[] columns, ColumnInfo[] metadata)
        {
            QueryParameterCollection parameters = new QueryParameterCollection();
            int number = 1;
            for (int i = 0; i < columns.Length; i++)
            {
                ColumnInfo column = columns[i];
                if (column.GetIsKey())
                {
                    int index = FindColumnIndex(metadata, column.GetColumnName());
                    if (index == -1)
                    {
                        throw ErrorFactory2.CreateException("", ErrorFactory2.Localize(NotUpdatableMessage, new object[0]), new object[0]);
                    }

                    object value;
                    // An edited key value takes precedence. After an UPDATE that changed the key,
                    // the refresh then finds the row under its new key.
                    if (row != null && row.HasValue(index))
                    {
                        value = row.GetValue(index, -99);
                    }
                    else
                    {
                        value = GetColumnValue(index, -99);
                    }

                    parameters.Add(new QueryParameter(ColumnVisitor.ConcatToString<object, object>("@", (object)number++, 483, 431), column.GetDataType(), value));
                }
            }

            return parameters;
        }

        /// <summary>
        /// Produces UPDATE t SET a = ?, b = ? WHERE (k = ?). Only assigned columns appear in SET;
        /// unassigned ones keep their stored values. The WHERE keys follow the table's columns, as
        /// the key parameters do.
        /// </summary>
        private static string BuildUpdateSql(string tableName, ColumnInfo[] columns, ColumnInfo[] metadata, CachedRow row)
        {
            RebuildOptions options = GetRebuildOptions();
            TextBuilder setClause = new TextBuilder();
            for (int i = 0; i < metadata.Length; i++)
            {
                if (row.HasValue(i))
                {
                    // Separators go only between items, so the first assignment has no leading
                    // comma.
                    if (setClause.Length > 0)
                    {
                        setClause.Append(", ");
                    }

                    setClause.Append(options.QuoteIdentifier(metadata[i].GetColumnName())).Append(" = ").Append("?");
                }
            }

            TextBuilder whereClause = new TextBuilder();
            foreach (ColumnInfo column in columns)
            {
                if (column.GetIsKey())
                {
                    if (whereClause.Length > 0)
                    {
                        whereClause.Append(" AND ");
                    }

                    whereClause.Append("(").Append(options.QuoteIdentifier(column.GetColumnName())).Append(" = ").Append("?")
                        .Append(")");
                }
            }

            TextBuilder sql = new TextBuilder();
            sql.Append("UPDATE ");
            sql.Append(options.QuoteIdentifier(tableName));
            sql.Append(" SET ");
            sql.Append(setClause);
            sql.Append(" WHERE ");
            sql.Append(whereClause);
            return ValueHelper2.ConvertToString<object>(sql, '˲', 721);
        }

        /// <summary>
        /// Selects every result column, in metadata order, for the row with the given key values
        /// (the table's keys, in the table's order, as the key parameters).
        /// </summary>
        private static string BuildSelectSql(string tableName, ColumnInfo[] columns, ColumnInfo[] metadata)
        {
            RebuildOptions options = GetRebuildOptions();
            TextBuilder selectList = new TextBuilder();
            TextBuilder whereClause = new TextBuilder();
            // All result columns are selected, so the refreshed row lines up index for index with
            // the result metadata.
            foreach (ColumnInfo column in metadata)
            {
                if (selectList.Length > 0)
                {
                    selectList.Append(", ");
                }

                selectList.Append(options.QuoteIdentifier(column.GetColumnName()));
            }

            foreach (ColumnInfo column in columns)
            {
                if (column.GetIsKey())
                {
                    if (whereClause.Length > 0)
                    {
                        whereClause.Append(" AND ");
                    }

                    whereClause.Append("(").Append(options.QuoteIdentifier(column.GetColumnName())).Append(" = ").Append("?")
                        .Append(")");
                }
            }

            TextBuilder sql = new TextBuilder();
            sql.Append("SELECT ");
            sql.Append(selectList);
            sql.Append(" FROM ");
            sql.Append(options.QuoteIdentifier(tableName));
            sql.Append(" WHERE ");
            sql.Append(whereClause);
            return ValueHelper2.ConvertToString<object>(sql, '\u0097', 180);
        }

        /// <summary>
        /// Returns the first column whose name matches ignoring case, or -1 when there is no match
        /// or either argument is null.
        /// </summary>
        private static int FindColumnIndex(ColumnInfo[] metadata, string name)
        {
            if (metadata != null && name != null)
            {
                for (int i = 0; i < metadata.Length; i++)
                {
                    // Only string column names can match; other values are skipped.
                    object columnName = metadata[i].GetColumnName();
                    if (columnName is string && ByteConverter.EqualsOrdinalIgnoreCase(name, columnName as string))
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Chooses identifier quoting in this order. First, both configured quote strings if both
        /// are set. Otherwise the configured dialect's builder. If reading the dialect or creating
        /// its builder throws, SQLite's options are kept.
        /// </summary>
        private static RebuildOptions GetRebuildOptions()
        {
            object options = RebuildOptions.SQLite;
            string openQuote = AppConfig.ConfigReader.GetConfigAsString(DbOptions.IdentifierOpenQuote, (string)null);
            string closeQuote = AppConfig.ConfigReader.GetConfigAsString(DbOptions.IdentifierCloseQuote, (string)null);
            if (openQuote != null && closeQuote != null)
            {
                // A single configured quote is not enough; both must be present for this branch.
                options = new RebuildOptions(MessageFormatter.FormatMessage<string, string, string>(openQuote, "%s", closeQuote, 'a', 77), "@", true, false, true, false, false);
            }
            else
            {
                try
                {
                    object dialect = AppConfig.ConfigReader.GetConfigAsString(DbOptions.Dialect);
                    SqlBuilder builder = SqlBuilder.CreateBuilder(dialect as string);
                    options = builder.GetBuildOptions();
                }
                catch (Exception)
                {
                }
            }

            return options as RebuildOptions;
        }
    }

    /// <summary>
    /// Holds reread rows keyed by row index, with one converter shared by all of them.
    /// </summary>
    public class RowCache2
    {
        private TypedHashtable<int, CachedRow> rows;
        private ValueTypeConverter converter;

        public RowCache2()
        {
            rows = new TypedHashtable<int, CachedRow>();
        }

        /// <summary>
        /// A null values array is ignored and leaves any existing entry untouched; otherwise any
        /// existing entry for the index is replaced.
        /// </summary>
        public void SetRow(int index, object[] values)
        {
            if (values != null)
            {
                if (ContainsRow(index))
                {
                    RemoveRow(index);
                }

                rows.Put(index, new CachedRow(this, values));
            }
        }

        public void RemoveRow(int index)
        {
            if (ContainsRow(index))
            {
                rows.RemoveAndReturn(index);
            }
        }

        public bool ContainsRow(int index)
        {
            return MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(rows, (object)index, 966, 1017);
        }

        public CachedRow GetRow(int index)
        {
            if (ContainsRow(index))
            {
                return rows.Get2(index);
            }

            return null;
        }

        /// <summary>
        /// Created on first use and then reused for every value conversion in this cache's rows.
        /// </summary>
        internal ValueTypeConverter GetConverter()
        {
            if (converter == null)
            {
                converter = new ValueTypeConverter();
            }

            return converter;
        }
    }

    /// <summary>
    /// Keeps a row's values and a per-slot flag showing which slots were set through SetValue.
    /// Values passed to the constructor are not flagged, so refreshed rows report HasValue false
    /// for every column.
    /// </summary>
    public class CachedRow
    {
        private const byte Assigned = 1;
        private byte[] assignedFlags;
        private RowCache2 cache;
        private AesGcmCipher.ObjectHolder holder = new AesGcmCipher.ObjectHolder();

        /// <summary>
        /// values must not be null; its length fixes the number of slots.
        /// </summary>
        public CachedRow(RowCache2 cache, object[] values)
        {
            this.cache = cache;
            holder.Items = values;
            assignedFlags = new byte[values.Length];
        }

        public bool HasValue(int index)
        {
            if (index > -1 && index < assignedFlags.Length)
            {
                return assignedFlags[index] == Assigned;
            }

            return false;
        }

        public object[] GetValues()
        {
            return holder.Items;
        }

        /// <summary>
        /// A null value, or the type code -99, returns the stored object unchanged. Other listed
        /// codes convert through the owning cache's converter with a default value, and unlisted
        /// codes return the value as stored. Conversion therefore needs a row created by RowCache2.
        /// </summary>
        public object GetValue(int index, int type)
        {
            if (index > -1 && index < assignedFlags.Length)
            {
                object value = holder.Items[index];
                if (value == null || type == -99)
                {
                    return value;
                }

                ValueTypeConverter converter = cache.GetConverter();
                switch (type)
                {
                case 3:
                    return converter.GetValueAsBoolean(value, false);
                case 2:
                    return converter.GetValueAsByte(value, (byte)0);
                case 10:
                    return converter.GetValueAsShort(value, (short)0);
                case 11:
                    return converter.GetValueAsInt(value, 0);
                case 12:
                    return converter.GetValueAsLong(value, 0L);
                case 8:
                    return converter.GetValueAsDouble(value, 0d);
                case 15:
                    return converter.GetValueAsFloat(value, 0f);
                case 16:
                    return converter.GetValueAsString(value, (string)null);
                case 5:
                    return converter.GetValueAsMIRORELDateTime(value, (FlexDate)null);
                default:
                    return value;
                }
            }

            // Reading outside the slots throws, unlike SetValue, which silently ignores it.
            string source = "ResultSetCacheRow";
            string message = "Index out of range: The index must be between 1 and {0}.";
            object[] arguments = new object[1];
            arguments[0] = index;
            throw new MelmeTro.MIRORELException(source, ErrorFactory2.Localize(message, arguments));
        }

        /// <summary>
        /// An out-of-range index is ignored; a valid one stores the value and marks the slot as
        /// assigned for later SET clauses.
        /// </summary>
        public void SetValue(int index, object value)
        {
            if (index > -1 && index < holder.Items.Length)
            {
                holder.Items[index] = value;
                assignedFlags[index] = Assigned;
            }
        }
    }
}
