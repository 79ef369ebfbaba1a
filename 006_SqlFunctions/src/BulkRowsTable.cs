/*
 * Builds and runs SQL against a named table for reading rows as string-field bindings, inserting
 * one row through numbered parameters, and creating, checking for and dropping tables, including a
 * fixed LastResultInfo table. Every public call first runs the table name through ResolveTarget,
 * which strips a trailing "#suffix" and chooses between two data-access objects taken from the
 * owner's schema cache. Identifier quoting and column type text are delegated to the chosen access
 * when it is a QueryDataAccess, with bracket quoting and TEXT as fallbacks. Statements are logged
 * through the owner connection, and execution errors are logged there before being rethrown.
 */
using System;
using System.Data;
using System.Data.CData.MySQL;
using System.Data.CData;
using System.IO;
using EvdeFen.Sql;

namespace SqlFunctions
{
    class BulkRowsTable
    {
        /// <summary>
        /// Owner connection; used only to write the log messages passed to SetAttribute.
        /// </summary>
        private CacheDataConnection connection;
        /// <summary>
        /// Access used for every table name unless ResolveTarget finds a CACHE suffix.
        /// </summary>
        private IDataAccess defaultAccess;
        /// <summary>
        /// Access chosen when the name ends in "#CACHE"; taken from the schema cache's
        /// CacheDatabase.
        /// </summary>
        private IDataAccess cacheAccess;
        /// <summary>
        /// Both access objects are read once from the owner's schema cache, so later changes to
        /// that cache are not picked up by this instance.
        /// </summary>
        public BulkRowsTable(CacheDataConnection owner)
        {
            connection = owner;
            CacheManager2 cacheManager = owner.GetSchemaCache();

            defaultAccess = cacheManager.GetMetadataStore();
            cacheAccess = cacheManager.CacheDatabase;

        }
        /// <summary>
        /// Returns one binding per row, with each column stored by its name as a string; a null
        /// column value is instead stored as an empty string under "null:" plus the column name, so
        /// nulls and empty strings stay distinguishable.
        /// </summary>
        public Binding[] QueryRows(string table)
        {

            connection.SetAttribute("Query data from BulkRows table:" + table, 3);
            TableTarget target = ResolveTarget(table);
            TextBuilder sql = new TextBuilder();
            sql.Append("SELECT * FROM ").Append(QuoteName(target, target.TableName));
            // If execution throws, no result exists yet, so the finally block below never runs for
            // that case.
            IResultSet result = target.Access.ExecuteQuery(new SQLQuery(SqlParser.Parse(sql.ToString()), 1), null, 0);

            ExpressionList<Binding> arr = null;
            Binding temp;
            String obj;
            IResultSet rows = result;
            try
            {
                arr = new ExpressionList<Binding>();
                ColumnInfo[] cols = rows.GetMetadata();
                // A fresh binding is built for each row and appended only after all of its columns
                // are read.
                while (rows.Next())
                {
                    int ei = 0;
                    temp = ReaderFactory.CreateReader();
                    while (ei < cols.Length)
                    {
                        ColumnInfo col = cols[ei];
                        string dn = col.GetColumnName();

                        try
                        {
                            // Every value is read with type code 16, the same code the
                            // ErrorMessage column below pairs with VARCHAR, and cast to string.
                            obj = (string)result.GetValue(ei, 16);
                            if (null == obj)
                            {
                                // A NULL in column Name becomes the entry "null:Name" with value
                                // "".
                                temp.SetPrefixedString("null:" + dn, "");
                            }
                            else
                            {
                                temp.SetStringField(dn, obj);
                            }
                        }
                        catch (ColumnNotFoundException)
                        {

                        }

                        ei++;
                    }

                    arr.Add(temp);
                }
            }
            finally
            {
                // Closes the result even when reading fails partway, before the exception leaves
                // the method.
                if (rows != null)
                {
                    rows.Close();
                }
            }

            return arr.ToArray();
        }
        /// <summary>
        /// Writes one row by asking the target for its column list and taking a value for every
        /// column from the binding by column name; columns missing from the binding get whatever
        /// GetString returns for an unknown name.
        /// </summary>
        public void InsertRow(string table, Binding row)
        {
            this.connection.SetAttribute("Insert data to BulkRows table:" + table, 3);
            TableTarget target = this.ResolveTarget(table);

            ColumnInfo[] cols;
            try
            {
                cols = target.Access.GetColumns(null, null, target.TableName);
            }
            catch (Exception ex)
            {
                // Failures to read the column list are rewrapped as a NamedException carrying only
                // the formatted message.
                throw new NamedException("", ErrorFormatter.GetMessage(ex));
            }

            // A table with no columns, or one the access cannot describe, makes the insert fail
            // instead of sending an empty column list.
            if (cols != null && cols.Length > 0)
            {
                TextBuilder col = new TextBuilder();
                TextBuilder values = new TextBuilder();
                QueryParameterCollection paraColl = new QueryParameterCollection();

                foreach (ColumnInfo info in cols)
                {
                    if (col.GetLength() > 0)
                    {
                        col.Append(", ");
                        values.Append(", ");
                    }

                    string name = info.GetColumnName();
                    col.Append(QuoteName(target, name));
                    // Parameter names are the collection size before each Add, so they run "0",
                    // "1", "2"; with columns Id and Name the SQL reads INSERT INTO [T] ([Id],
                    // [Name]) VALUES (@0, @1).
                    string paramName = string.Concat(paraColl.Size());
                    values.Append("@" + paramName);
                    int type = info.GetDataType();
                    // Columns whose type name is "null" are converted as type 16, so their text
                    // passes through ConvertValue unchanged.
                    if  ("null" == info.GetDataTypeName())
                    {
                        type = 16;
                    }
                    Object value = ConvertValue(row.GetString(name), type, 0);
                    
                    paraColl.Add(new QueryParameter(paramName, info.GetDataType(), value));
                }

                string insertSql = "INSERT INTO " + QuoteName(target, target.TableName) + " (" + col.ToString() + ") VALUES (" + values.ToString() + ")";
                SqlParser parser = EvdeFen.Sql.SqlParser.Parse(insertSql);

                try
                {
                    // Binds the collected parameters into the parsed statement, using the
                    // configured preferred date formats, before execution.
                    SchemaHelper.BindParameters(parser, paraColl, MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));
                    IResultSet result = target.Access.ExecuteQuery(new SQLQuery(parser, 1), paraColl, -100);
                    result.Close();
                    
                }
                catch (Exception ex)
                {
                    connection.SetAttribute(ErrorFormatter.GetMessage(ex), 3);
                    throw ex;
                }
            }
            else
            {
                // Reached when the column list is null or empty.
                throw ErrorFactory.Create("", "Unable to retrieve columns for table [{0}].", new object[0]);
            }
        }
        /// <summary>
        /// Builds CREATE TABLE IF NOT EXISTS with one definition per column, in array order; each
        /// definition is the quoted name followed by the type text from GetColumnType, so an
        /// existing table is left as it is.
        /// </summary>
        public void CreateTable(string table, ColumnInfo[] columns)
        {

            this.connection.SetAttribute("Create BulkRows table:" + table, 3);
            TableTarget target = this.ResolveTarget(table);
            TextBuilder sql = new TextBuilder();
            sql.Append("CREATE TABLE IF NOT EXISTS");
            sql.Append(QuoteName(target, target.TableName)).Append(" ");
            sql.Append("(");

            int count = 0;
            // The columns array must not be null; an empty array yields "()".
            foreach (ColumnInfo info in columns)
            {
                if (count > 0)
                {
                    sql.Append(", ");
                }

                sql.Append(QuoteName(target, info.GetColumnName())).Append(" ");
                sql.Append(GetColumnType(target, info.GetIsKey(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale()));

                ++count;
            }

            sql.Append(")");
            SqlParser parser = EvdeFen.Sql.SqlParser.Parse(sql.ToString());
            try
            {
                IResultSet result = target.Access.ExecuteQuery(new SQLQuery(parser, 1), (QueryParameterCollection)null, 0);
                result.Close();
            }
            catch (Exception ex)
            {
                connection.SetAttribute(ErrorFormatter.GetMessage(ex), 3);
                throw ex;
            }
        }
        public void EnsureResultsTable()
        {
            connection.SetAttribute("Create BulkRows Results table.", 3);
            // Passes an empty array, so only the four fixed result columns are created.
            this.CreateResultsTable(new ColumnInfo[0]);
        }
        /// <summary>
        /// Creates LastResultInfo with the fixed Success, ErrorStatusCode, ErrorMessage and
        /// ErrorDescription columns first, then any extra columns in the order given; a null array
        /// adds none.
        /// </summary>
        public void CreateResultsTable(ColumnInfo[] extraColumns)
        {
            ExpressionList<ColumnInfo> cols = new ExpressionList<ColumnInfo>();
            cols.Add(new ColumnInfo(0, null, null, "LastResultInfo", "LastResultInfo", "Success", 3, 1, 1, 0, "Boolean", false, false, false, true, false, false, false, null, null, null));
            cols.Add(new ColumnInfo(1, null, null, "LastResultInfo", "LastResultInfo", "ErrorStatusCode", 11, 10, 10, 0, "INTEGER", false, false, false, true, false, false, false, null, null, null));
            cols.Add(new ColumnInfo(2, null, null, "LastResultInfo", "LastResultInfo", "ErrorMessage", 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));
            cols.Add(new ColumnInfo(3, null, null, "LastResultInfo", "LastResultInfo", "ErrorDescription", 16, 2000, 2000, 0, "VARCHAR", false, false, false, true, false, false, false, null, null, null));

            if (extraColumns != null)
            {
                foreach (ColumnInfo info in extraColumns)
                {
                    cols.Add(info);
                }
            }

            ColumnInfo[] columns = cols.ToTypedArray(typeof(ColumnInfo));
            // The name carries no "#", so this table always goes to the default access.
            this.CreateTable("LastResultInfo", columns);
        }
        /// <summary>
        /// Treats a table as present only when the access returns at least one column for it; any
        /// exception while fetching columns counts as absent.
        /// </summary>
        public bool TableExists(string table)
        {
            TableTarget target = this.ResolveTarget(table);
            ColumnInfo[] columns;
            try
            {
                columns = target.Access.GetColumns((string)null, (string)null, target.TableName);
            }
            catch (Exception)
            {
                return false;
            }

            return columns != null && columns.Length > 0;
        }
        public void DropTable(string table)
        {
            this.connection.SetAttribute("Drop BulkRows table:" + table, 3);
            TableTarget target = this.ResolveTarget(table);
            // Plain DROP TABLE; whatever error the access raises, for example for a missing table,
            // is logged and rethrown.
            string dropSql = "DROP TABLE " + QuoteName(target, target.TableName);

            try
            {
                IResultSet result = target.Access.ExecuteQuery(new SQLQuery(SqlParser.Parse(dropSql), 1), (QueryParameterCollection)null, 0);
                result.Close();
            }
            catch (Exception ex)
            {
                connection.SetAttribute(ErrorFormatter.GetMessage(ex), 3);
                throw ex;
            }
        }
        /// <summary>
        /// Empty body, so calling it has no effect.
        /// </summary>
        public void Release()
        {
        }
        /// <summary>
        /// Splits at the last "#": "Orders#cache" gives table Orders on the cache access if
        /// EqualsIgnoreCase2 matches it, "Orders#x" gives Orders on the default access, and
        /// "a#b#CACHE" gives "a#b"; a name with no "#" is used whole on the default access.
        /// </summary>
        private TableTarget ResolveTarget(string table)
        {
            int separator = table.LastIndexOf("#");
            IDataAccess access = this.defaultAccess;
            string suffix;
            string tableName;
            if (separator > -1)
            {
                tableName = StringUtil.Substring(table, 0, separator);
                suffix = StringUtil.SubstringFrom(table, separator + 1);
                if (Utilities.EqualsIgnoreCase2(suffix, "CACHE"))
                {
                    access = this.cacheAccess;
                }
            }
            else
            {
                tableName = table;
            }

            return new TableTarget(access, table, tableName);
        }
        /// <summary>
        /// With a QueryDataAccess its own quoting is used; otherwise the name is wrapped in
        /// brackets with "]" doubled, so "a]b" becomes "[a]]b]" and null becomes "[]".
        /// </summary>
        private static string QuoteName(TableTarget target, string name)
        {
            return target.Access is QueryDataAccess ? ((QueryDataAccess)target.Access).QuoteIdentifier(name) : "[" + (name ?? "").Replace("]", "]]") + "]";
        }
        /// <summary>
        /// Non-QueryDataAccess targets get TEXT for every column, whatever its key flag, type,
        /// size, precision or scale.
        /// </summary>
        private static string GetColumnType(TableTarget target, bool isKey, int dataType, int size, int precision, int scale)
        {
            return target.Access is QueryDataAccess ? ((QueryDataAccess)target.Access).GetStringFormat(isKey, dataType, size, precision, scale) : "TEXT";
        }
        /// <summary>
        /// Only type code 3, the code paired with the Boolean type name in CreateResultsTable, is
        /// converted; "1" and, ignoring case, "y", "yes", "true" or "T" give true, and every other
        /// text gives false; other types return the text unchanged.
        /// </summary>
        private object ConvertValue(string text, int dataType, int options)
        {
            Object value;
            if (3 == dataType)
            {
                // A null value for a type 3 column gives false.
                if (text == null || !text.Equals("1") && !StringUtil.EqualsIgnoreCase(text, "y") && !StringUtil.EqualsIgnoreCase(text, "yes") && !StringUtil.EqualsIgnoreCase(text, "true") && !StringUtil.EqualsIgnoreCase(text, "T"))
                {
                    value = false;
                }
                else
                {
                    value = true;
                }
            }
            else
            {
                value = text;
            }

            return value;
        }

        /// <summary>
        /// Result of ResolveTarget: the chosen access, the name as passed in with any suffix, and
        /// the name with the suffix removed.
        /// </summary>
        private sealed class TableTarget
        {
            public readonly EvdeFen.Sql.IDataAccess Access;
            public readonly string OriginalName;
            public readonly string TableName;

            public TableTarget(EvdeFen.Sql.IDataAccess access, string originalName, string tableName)
            {
                this.Access = access;
                this.OriginalName = originalName;
                this.TableName = tableName;
            }
        }
    }
}
