/*
 * Reads and writes rows of database tables named by string, using one of two data access handles
 * taken from the owner connection's schema cache. Each table operation first calls ResolveTable,
 * which splits an optional '#' suffix off the name and picks the metadata or the cache handle. The
 * bare name is then quoted by QuoteName, built into SQL text, parsed by SqlParser and run with
 * ExecuteQuery. Inserts and updates bind each value as a parameter typed from the live column
 * list, and ToSqlValue turns strings into booleans for type 3. CreateTableWithColumns builds the
 * LastResultInfo table with four fixed status columns ahead of any caller columns.
 */
using System;
using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
    public class BulkRowsStore
    {
        /// <summary>
        /// Name of the results table built by CreateTableWithColumns; it has no '#' suffix, so
        /// ResolveTable sends it to the metadata handle.
        /// </summary>
        public const string LastResultInfoName = "LastResultInfo";
        /// <summary>
        /// Names of the four fixed columns that CreateTableWithColumns puts first, in this order,
        /// in the results table.
        /// </summary>
        public const string SuccessColumn = "Success";
        public const string ErrorStatusCodeColumn = "ErrorStatusCode";
        public const string ErrorMessageColumn = "ErrorMessage";
        public const string ErrorDescriptionColumn = "ErrorDescription";

        /// <summary>
        /// Owner connection, used here only for LogMessage calls at level 3.
        /// </summary>
        ApiServerConnectionBase connection;
        /// <summary>
        /// Holds the two data access handles that ResolveTable chooses between; both are set once,
        /// in the constructor.
        /// </summary>
        internal sealed class ServiceHandles {
        	internal EvdeFen.Sql.IDataAccess DataAccess;
        	internal EvdeFen.Sql.IDataAccess Cache;

        	internal ServiceHandles() {
        	}
        }

        ServiceHandles handles = new ServiceHandles();

        public BulkRowsStore(ApiServerConnectionBase owner)
        {
            connection = owner;

            // Precondition: GetSchemaCache must return a SqlCacheManager, otherwise cache is null
            // and the next line throws a NullReferenceException.
            var cache = owner.GetSchemaCache() as SqlCacheManager;

            // The metadata cache serves plain table names, while the cacheAccess handle serves
            // names whose suffix passes the CACHE check in ResolveTable.
            handles.DataAccess = cache.GetMetadataCache() as EvdeFen.Sql.IDataAccess;
            handles.Cache = cache.cacheAccess as EvdeFen.Sql.IDataAccess;
        }

        /// <summary>
        /// Gives the handle that the other methods would use for this name, for example the cache
        /// handle for a suffixed name.
        /// </summary>
        public IDataAccess GetDataAccess(string tableName)
        {
            TableHandle table = ResolveTable(tableName);
            return table == null ? null : table.Connection;
        }

        /// <summary>
        /// Reads every row of the table into items, with one attribute per column keyed by the
        /// column name from the result metadata.
        /// </summary>
        public MIRORELItem[] SelectRows(string tableName)
        {
            connection.LogMessage("Query data from BulkRows table:" + tableName, 3);
            var table = ResolveTable(tableName);
            var sql = "SELECT * FROM " + QuoteName(table, table.TableName);
            var query = new SQLQuery(SqlParser.Parse(sql), 1);
            // ExecuteQuery runs before the try, so if it throws there is nothing to close; once it
            // returns, the finally block closes the result set even when reading fails.
            var rs = table.Connection.ExecuteQuery(query, null, 0);
            TypedList<MIRORELItem> l;
            try
            {
                l = new TypedList<MIRORELItem>();
                var meta = rs.GetMetadata();
                while (rs.Next())
                {
                    MIRORELItem r = RowFactory.i();
                    for (int i = 0; i < meta.Length; i++)
                    {
                        var col = meta[i];
                        var cols = col.GetColumnName();
                        // A column whose read throws ColumnException is left out of the item, and
                        // the remaining columns of the row are still read.
                        try
                        {
                            // Each value is read with type code 16, the code the results table
                            // uses for its VARCHAR columns, and cast to string, so every column
                            // comes back as text.
                            var value = (string)rs.GetValue(i, 16);
                            // A SQL NULL is kept apart from an empty string: column X is recorded
                            // as attribute "null:X" with an empty value instead of as X.
                            if (null == value)
                            {
                                r.AppendAttr("null:" + cols, String.Empty);
                            }
                            else
                            {
                                r.SetAttr(cols, value);
                            }
                        }
                        catch (ColumnException)
                        {
                        }
                    }
                    l.Add(r);
                }
            }
            finally
            {
                if (rs != null)
                {
                    rs.Close();
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// Inserts one row, taking the value for each of the table's own columns from the item
        /// attribute of the same name; attributes that match no column are not written.
        /// </summary>
        public void InsertRow(string tableName, MIRORELItem row)
        {
            connection.LogMessage("Insert data to BulkRows table:" + tableName, 3);
            var table = ResolveTable(tableName);
            ColumnInfo[] colss;
            // A failed column lookup is rethrown as MIRORELException carrying the exception text,
            // and a null or empty column list ends in the error thrown in the else branch.
            try
            {
                colss = table.Connection.GetColumns(null, null, table.TableName);
            }
            catch (Exception ex)
            {
                throw new MIRORELException(String.Empty, MimeCodecException.GetExceptionText(ex));
            }
            if (colss != null && colss.Length > 0)
            {
                var columns = new TextBuilder();
                var values = new TextBuilder();
                var o = new QueryParameterCollection();
                foreach (ColumnInfo p in colss)
                {
                    if (columns.Length > 0)
                    {
                        columns.Append(", ");
                        values.Append(", ");
                    }

                    var q = p.GetColumnName();
                    columns.Append(QuoteName(table, q));

                    // The placeholder name is built from o.Size(), the count of parameters added
                    // so far, so it must be computed before the Add below; for columns A and B
                    // with bracket quoting the two texts grow in step as "[A], [B]" and "@…, @…".
                    var r = ColumnVisitor.ConcatToString(o.Size(), String.Empty, 303, 355);
                    values.Append("@" + r);

                    var ddt = p.GetDataType();
                    // When the column's type name passes this check against "null", ddt becomes
                    // 16. That changes only the conversion: ToSqlValue turns just type 3 into a
                    // boolean, so the raw string is bound, while the parameter still carries the
                    // column's own type.
                    if (unauth_rst.StringsEqual("null", p.GetDataTypeName(), 704, 702))
                    {
                        ddt = 16;
                    }
                    var valueFromColumn = ToSqlValue(row.GetAttr(q as string), ddt, 0);
                    o.Add(new QueryParameter(
                        r, p.GetDataType(), valueFromColumn));
                }
                var ss = String.Concat(
                    "INSERT INTO ",
                    QuoteName(table, table.TableName),
                    " (",
                    columns.ToString(),
                    ") VALUES (",
                    values.ToString(),
                    ")");
                var stmt = SqlParser.Parse(ss);
                try
                {
                    // The datetime format is read from configuration, with a pattern of
                    // milliseconds and UTC offset passed as the fallback.
                    ParameterBinder.a(stmt, o, ConfigReader.i.GetConfigAsString(
                        DbOptions.SourceDatetimeStringFormat,
                        "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
                    var rs = table.Connection.ExecuteQuery(new SQLQuery(stmt, 1), o, -100);
                    rs.Close();
                }
                catch (Exception ex)
                {
                    // Failures are logged at level 3 and then rethrown to the caller.
                    connection.LogMessage(MimeCodecException.GetExceptionText(ex), 3);
                    throw ex;
                }
            }
            else
            {
                throw ErrorFactory2.Y(
                    String.Empty,
                    "Unable to retrieve columns for table [{0}].");
            }
        }

        /// <summary>
        /// Updates the rows whose keyColumn equals keyValue, setting only those item attributes
        /// that match a table column by the ru check.
        /// </summary>
        public void UpdateRow(
            string tableName,
            MIRORELItem row,
            string keyColumn,
            string keyValue)
        {
            connection.LogMessage("Update data to BulkRows table:" + tableName, 3);
            var table = ResolveTable(tableName);
            ColumnInfo[] colss;
            try
            {
                colss = table.Connection.GetColumns(null, null, table.TableName);
            }
            catch (Exception e)
            {
                throw e;
            }

            if (colss != null && colss.Length > 0)
            {
                var setClause = new TextBuilder();
                var q = new QueryParameterCollection();
                foreach (ColumnInfo p in colss)
                {
                    foreach (var s1 in row.ListAttrs())
                    {
                        // The SET entry quotes the attribute name s1, while the parameter type and
                        // the value conversion come from the column p.
                        if (StringUtil.ru(p.GetColumnName(), s1))
                        {
                            if (setClause.Length > 0)
                            {
                                setClause.Append(", ");
                            }
                            setClause.Append(QuoteName(table, s1));
                            var r = ColumnVisitor.ConcatToString(q.Size(), String.Empty, 556, 608);
                            setClause.Append("= @" + r);
                            var valueFromColumn = ToSqlValue(
                                row.GetAttr(s1),
                                p.GetDataType(),
                                0);
                            q.Add(new QueryParameter(
                                r,
                                p.GetDataType(),
                                valueFromColumn));
                        }
                    }
                }
                // Computed after the loop, so the key placeholder follows the last SET
                // placeholder, and it is bound as type 16 with a null keyValue turned into an
                // empty string.
                var keyParameter = ColumnVisitor.ConcatToString(q.Size(), String.Empty, 556, 608);
                q.Add(new QueryParameter(keyParameter, 16, keyValue ?? String.Empty));
                var cmdString = String.Concat(
                        "UPDATE ",
                        QuoteName(table, table.TableName),
                        " SET ",
                        setClause.ToString(),
                        " WHERE ",
                        QuoteName(table, keyColumn),
                        " = @",
                        keyParameter);

                var sp = SqlParser.Parse(cmdString);
                try
                {
                    // Unlike InsertRow, null is passed here as the fallback datetime format.
                    ParameterBinder.a(sp, q, ConfigReader.i.GetConfigAsString(
                        DbOptions.SourceDatetimeStringFormat, null));
                    var rs = table.Connection.ExecuteQuery(new SQLQuery(sp, 1),
                        q, 0);
                    rs.Close();

                }
                catch (Exception ex)
                {
                    connection.LogMessage(MimeCodecException.GetExceptionText(ex), 3);
                    throw ex;
                }
            }
            else
            {
                throw ErrorFactory2.Y("BulkRows", "Unable to retrieve columns for table [{0}].");
            }
        }

        /// <summary>
        /// Deletes every row but keeps the table; unlike the other write methods, a failure is only
        /// logged and not rethrown.
        /// </summary>
        public void ClearRows(string tableName)
        {
            connection.LogMessage("Clear data from BulkRows table:" + tableName, 3);
            var table = ResolveTable(tableName);
            var sql = "DELETE FROM " + QuoteName(table, table.TableName);

            try
            {
                var rs = table.Connection.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), null, 0);
                rs.Close();
            }
            catch (Exception e)
            {
                connection.LogMessage(MimeCodecException.GetExceptionText(e), 3);
            }
        }

        /// <summary>
        /// Builds a CREATE TABLE IF NOT EXISTS statement from the given columns, each as its quoted
        /// name plus the type text from FormatColumnType, joined by commas; over a handle that is
        /// not a SqlDataAccess, columns A and B give "([A] TEXT, [B] TEXT)".
        /// </summary>
        public void CreateTable(string tableName, ColumnInfo[] columns)
        {
            connection.LogMessage("Create BulkRows table:" + tableName, 3);
            var table = ResolveTable(tableName);
            var sql = new TextBuilder();

            sql.Append("CREATE TABLE IF NOT EXISTS");
            sql.Append(QuoteName(table, table.TableName)).Append(" ");
            sql.Append("(");
            // i only tracks whether a separator is needed before the next column.
            int i = 0;
            foreach (ColumnInfo j in columns)
            {
                if (i > 0)
                {
                    sql.Append(", ");
                }
                sql.Append(QuoteName(table, j.GetColumnName())).Append(" ");
                sql.Append(FormatColumnType(table, j.GetIsKey(), j.GetDataType(), j.GetColumnSize(), j.GetPrecision(), j.GetScale()));
                i++;
            }
            sql.Append(")");
            var stmt = SqlParser.Parse(sql.ToString());
            try
            {
                var rs = table.Connection.ExecuteQuery(new SQLQuery(stmt, 1), null, 0);
                rs.Close();
            }
            catch (Exception ex)
            {
                connection.LogMessage(MimeCodecException.GetExceptionText(ex), 3);
                throw ex;
            }
        }

        /// <summary>
        /// Creates the results table holding only the four fixed status columns.
        /// </summary>
        public void CreateResultsTable()
        {
            connection.LogMessage("Create BulkRows Results table.", 3);
            CreateTableWithColumns(new ColumnInfo[0]);
        }

        public void CreateTableWithColumns(ColumnInfo[] columns)
        {
            TypedList<ColumnInfo> l = new TypedList<ColumnInfo>();
            // The fixed columns use type 3 for the Boolean Success flag, 11 for the INTEGER status
            // code and 16 for the two VARCHAR texts of size 2000.
            l.Add(new ColumnInfo(0, null, null, LastResultInfoName, LastResultInfoName, SuccessColumn, 3, 1, 1, 0, "Boolean", false, false, false, true, false, false, false, null, null, null));
            l.Add(new ColumnInfo(1, null, null, LastResultInfoName, LastResultInfoName, ErrorStatusCodeColumn, 11, 10, 10, 0, "INTEGER", false, false, false, true, false, false, false, null, null, null));
            l.Add(new ColumnInfo(2, null, null, LastResultInfoName, LastResultInfoName, ErrorMessageColumn, 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
            l.Add(new ColumnInfo(3, null, null, LastResultInfoName, LastResultInfoName, ErrorDescriptionColumn, 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
            // A null columns array adds nothing, the same as an empty one, and caller columns
            // otherwise follow the fixed four in the given order.
            if (columns != null)
            {
                foreach (ColumnInfo i in columns)
                {
                    l.Add(i);
                }
            }

            ColumnInfo[] m = l.ToArrayOf(typeof(ColumnInfo));

            // The table name is always LastResultInfo, whatever columns are passed.
            CreateTable(LastResultInfoName, m);
        }

        /// <summary>
        /// Returns true only when the column lookup yields at least one column; a null or empty
        /// list and any exception both give false, so a table the handle cannot read counts as
        /// missing.
        /// </summary>
        public bool TableExists(string tableName)
        {
            var table = ResolveTable(tableName);
            try
            {
                var cols = table.Connection.GetColumns(null, null, table.TableName);
                if (null != cols && cols.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;

            }
        }

        /// <summary>
        /// Drops the table itself, unlike ClearRows; errors are logged and rethrown.
        /// </summary>
        public void DropTable(string tableName)
        {
            connection.LogMessage("Drop BulkRows table:" + tableName, 3);
            var table = ResolveTable(tableName);
            var sql = "DROP TABLE " + QuoteName(table, table.TableName);

            try
            {
                var rs = table.Connection.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql), 1), null, 0);
                rs.Close();
            }
            catch (Exception e)
            {
                connection.LogMessage(MimeCodecException.GetExceptionText(e), 3);
                throw e;
            }
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
        {
            // Unlike the other methods, catalog and schema are passed through to the handle
            // instead of null.
            var table = ResolveTable(tableName);
            // Passes the name without its suffix, like the other methods.
            return table.Connection.GetColumns(catalog, schema, table.TableName) as ColumnInfo[];
        }

        public void Release() { }

        /// <summary>
        /// Splits the name at its first '#': the part before it becomes TableName, and if the part
        /// after it passes the rP check against "CACHE", the cache handle replaces the metadata
        /// handle. "Orders" gives TableName "Orders" on the metadata handle; for "Orders#CACHE"
        /// TableName is "Orders" and "CACHE" is the text checked. A null tableName throws at
        /// IndexOf.
        /// </summary>
        TableHandle ResolveTable(string tableName)
        {
            var n = tableName.IndexOf('#');
            IDataAccess t = handles.DataAccess;
            string s, m;
            if (n > -1)
            {
                s = ByteConverter.Substring(tableName, 0, n);
                m = ByteConverter.SubstringFrom(tableName, n + 1);
                if (StringUtil.rP(m, "CACHE"))
                {
                    t = handles.Cache;
                }
            }
            else
            {
                s = tableName;
            }
            return new TableHandle(t as IDataAccess, tableName, s);
        }

        /// <summary>
        /// Uses the handle's own identifier quoting when it is a SqlDataAccess; otherwise it wraps
        /// the name in brackets and doubles each closing bracket, so "a]b" becomes "[a]]b]" and
        /// null becomes "[]".
        /// </summary>
        static string QuoteName(TableHandle table, string name)
        {
            if (table.Connection is SqlDataAccess)
            {
                return ((SqlDataAccess)table.Connection).QuoteIdentifier(name);
            }

            return "[" + (name ?? String.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Type text comes from the SqlDataAccess handle when there is one; any other handle gets
        /// TEXT for every column, regardless of key, size, precision and scale.
        /// </summary>
        static string FormatColumnType(TableHandle table, bool isKey, int dataType, int size, int precision, int scale)
        {
            if (table.Connection is SqlDataAccess)
            {
                return ((SqlDataAccess)table.Connection).FormatValue(isKey, dataType, size, precision, scale);
            }

            return "TEXT";
        }

        /// <summary>
        /// Only type 3 is converted: "1", "y", "yes", "true" and "T" give true, with the letter
        /// forms compared by EqualsOrdinalIgnoreCase, and other strings such as "no" give false.
        /// Every other type returns the string as it is for the driver to bind.
        /// </summary>
        private object ToSqlValue(string value, int dataType, int unused)
        {
            if (dataType == 3)
            {
                if (unauth_rst.StringsEqual(value, "1", 310, 331)
                    || ByteConverter.EqualsOrdinalIgnoreCase(value, "y")
                    || ByteConverter.EqualsOrdinalIgnoreCase(value, "yes")
                    || ByteConverter.EqualsOrdinalIgnoreCase(value, "true")
                    || ByteConverter.EqualsOrdinalIgnoreCase(value, "T"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            return value;
        }

        /// <summary>
        /// Object used to store table name information
        /// </summary>
        sealed class TableHandle
        {
            /// <summary>
            /// Data Access object associated with the contained table
            /// </summary>
            public readonly IDataAccess Connection;
            /// <summary>
            /// Table name as given, including any data access suffix
            /// </summary>
            public readonly string FullName;
            /// <summary>
            /// Table name without the data access suffix
            /// </summary>
            public readonly string TableName;
            /// <summary>
            /// Initializes a new instance of the table object
            /// </summary>
            public TableHandle(IDataAccess connection, string fullName, string tableName)
            {
                this.Connection = connection;
                FullName = fullName;
                TableName = tableName;
            }
        }
    }
}
