namespace Asn1Codec
{
    using System;

    public class DelimitedFileDataAccess : EvdeFen.Sql.IDataAccess, EvdeFen.Sql.IDataNode
    {
        private static System.Object syncRoot = new System.Object();

        private TypedHashtable<string, ResultTable> tables = new TypedHashtable<string, ResultTable>();

        private System.IO.TextWriter writer = null;

        private EvdeFen.Sql.SQLQuery pendingQuery;

        private string fieldDelimiter;

        private MelmeTro.FeedOps.Union.DataCursor cursor;

        /// <summary>
        /// cursor is a struct field and starts with null members, so GetDbOption and Connect fail
        /// until SetConnection has supplied a provider.
        /// </summary>
        public DelimitedFileDataAccess(EvdeFen.Sql.IDataAccess next)
        {
            this.cursor.Access = next;
        }
        
        public EvdeFen.Sql.DbOption GetDbOption()
        {
            return this.cursor.Provider.GetDbOption();
        }
        
        public void SetParent(EvdeFen.Sql.IDataNode parent)
        {
            this.cursor.Node = parent;
        }

        public EvdeFen.Sql.IDataNode GetParent()
        {
            return this.cursor.Node;
        }

        public void SetConnection(EvdeFen.Sql.IDataConnection connection)
        {
            this.cursor.Provider = (ApiServerConnectionBase)connection;
        }

        /// <summary>
        /// With no wrapped data source the transaction calls do nothing, auto-commit reports true
        /// and the isolation level reports 0.
        /// </summary>
        public Boolean GetAutoCommit()
        {
            return this.cursor.Access != null ? this.cursor.Access.GetAutoCommit() : true;
        }
        
        public void SetAutoCommit(Boolean autoCommit)
        {
            if (this.cursor.Access != null)
                this.cursor.Access.SetAutoCommit(autoCommit);
        }
        
        public void BeginTransaction()
        {
            if (this.cursor.Access != null)
                this.cursor.Access.BeginTransaction();
        }
        
        public void CommitTransaction()
        {
            if (this.cursor.Access != null)
                this.cursor.Access.CommitTransaction();
        }
        
        public void RollbackTransaction()
        {
            if (this.cursor.Access != null)
                this.cursor.Access.RollbackTransaction();
        }
        
        public int GetIsolationLevel()
        {
            return this.cursor.Access != null ? this.cursor.Access.GetIsolationLevel() : 0;
        }
        
        public void SetIsolationLevel(int level)
        {
            if (this.cursor.Access != null)
                this.cursor.Access.SetIsolationLevel(level);
        }
        
        public void Reset()
        {
        }
        
        public String[] GetCatalogs()
        {
            return this.cursor.Access != null ? this.cursor.Access.GetCatalogs() : new string[0];
        }
        
        public EvdeFen.Sql.SchemaInfo[] GetSchemas(String catalog)
        {
            if (this.cursor.Access != null)
                return this.cursor.Access.GetSchemas(catalog);
            else
                return new EvdeFen.Sql.SchemaInfo[0];
        }
        
        public EvdeFen.Sql.TableInfo[] GetTables(String catalog, String schema, String table)
        {
            return this.cursor.Access != null ? this.cursor.Access.GetTables(catalog, schema, table) : new EvdeFen.Sql.TableInfo[0];
        }
        
        public EvdeFen.Sql.TableInfo[] GetViews(String catalog, String schema, String view)
        {
            if (this.cursor.Access != null)
                return this.cursor.Access.GetViews(catalog, schema, view);
            else
               return new EvdeFen.Sql.TableInfo[0];
        }
        
        /// <summary>
        /// Columns and indexes always come back empty, even when a wrapped data source exists.
        /// </summary>
        public EvdeFen.Sql.ColumnInfo[] GetColumns(String catalog, String schema, String table)
        {
            return new EvdeFen.Sql.ColumnInfo[0];
        }
        
        public EvdeFen.Sql.IndexInfo[] GetIndexes(String catalog, String schema, String table)
        {
            return new EvdeFen.Sql.IndexInfo[0];
        }
        
        public EvdeFen.Sql.SpInfo[] GetProcedures(String catalog, String schema, String procedure)
        {
            return this.cursor.Access != null ? this.cursor.Access.GetProcedures(catalog, schema, procedure) : new EvdeFen.Sql.SpInfo[0];
        }
        
        public EvdeFen.Sql.SpParameterInfo[] GetProcedureParameters(String catalog, String schema, String procedure)
        {
            if (this.cursor.Access != null)
                return this.cursor.Access.GetProcedureParameters(catalog, schema, procedure);
            else
                return new EvdeFen.Sql.SpParameterInfo[0];
        }
        
        public EvdeFen.Sql.IResultSet PrepareQuery(EvdeFen.Sql.SQLQuery query)
        {
            if (this.cursor.Access != null)
                return this.cursor.Access.PrepareQuery(query);
            else
            {
                // With no wrapped data source the query is kept for the next ExecuteQuery call
                // instead of being prepared; the caller gets null.
                this.pendingQuery = query;
                return null as EvdeFen.Sql.IResultSet;
            }
        }
        
        public EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int maxResults)
        {
            // A query stashed by PrepareQuery takes precedence over the one passed here, so a
            // prepared insert is written with the parameters of this call.
            var q = this.pendingQuery == null ? query.GetQuery() : this.pendingQuery.GetQuery();
            if (q.GetCreateTable() != null)
                this.WriteHeader(q.GetCreateTable());
            else
                if (q.GetInsert() != null)
                    if (this.pendingQuery != null)
                        this.WriteRow(parameters);
            // Every statement reports an empty result set, whether or not a line was written.
            return new EmptyResultSet(1) as EvdeFen.Sql.IResultSet;
        }
        
        public void TestConnection()
        {
        }
        
        public void Connect()
        {
            // The "filename" property wins; "_connection" is used only when it is null or empty.
            var path = this.cursor.Provider.GetConnectionProperty("filename");
            if (StringUtil.IsNullOrEmpty(path))
                path = this.cursor.Provider.GetConnectionProperty("_connection");
            // Any existing file is removed before the writer opens, so each Connect starts a new
            // file even though the writer opens in append mode.
            lock (syncRoot)
            {
                var file = new FileItem(path);
                if (file.IsAccessible())
                    file.TryRemove();
            }
            this.OpenWriter(path);
            // The delimiter defaults to a comma; the words "tab", "semicolon" and "comma" are
            // matched ignoring case, and any other value is used as given, e.g. "|" stays "|".
            var delimiter = this.cursor.Provider.GetConnectionProperty("delimiter");
            if (StringUtil.IsNullOrEmpty(delimiter))
                delimiter = ",";
            if (ByteConverter.EqualsOrdinalIgnoreCase(delimiter as string, "tab"))
                delimiter = "\t";
            // These checks run one after another, not as else-if, so a value changed by one check
            // is tested again by the next; none of the replacements matches a later word, so the
            // result is the same.
            if (ByteConverter.EqualsOrdinalIgnoreCase(delimiter, "semicolon"))
                delimiter = ";";
            if (ByteConverter.EqualsOrdinalIgnoreCase(delimiter, "comma"))
                delimiter = ",";
            this.fieldDelimiter = delimiter;
        }
        
        public void Disconnect()
        {
            this.CloseWriter();
        }
        
        public EvdeFen.Sql.IDataAccess GetNext()
        {
            return this.cursor.Access;
        }

        /// <summary>
        /// Any failure while closing is swallowed, so this never throws.
        /// </summary>
        public void DisconnectQuietly()
        {
            try
            {
                this.CloseWriter();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The header holds the column names in declaration order, wrapped as a single row for
        /// FormatDelimited.
        /// </summary>
        private void WriteHeader(EvdeFen.Sql.SqlCreateTableStatement statement)
        {
            var columns = statement.GetColumnDefinitions(); 
            var names = new ObjectStack2();
            for (var i = 0; i < columns.Size(); i++)
                names.Add(columns.Get(i).ColumnName);
            var rows = new ObjectStack2();
            rows.Add(names);
            var line = StringUtil.Join(rows, this.fieldDelimiter, false);
            this.WriteLine(line, false);
        }
        
        /// <summary>
        /// One data line holds the original values of the parameters in order; the column count is
        /// not checked against the header. Always returns 1.
        /// </summary>
        private int WriteRow(EvdeFen.Sql.QueryParameterCollection parameters)
        {
            var values = new ObjectStack2(); 
            for (var i = 0; i < parameters.Size(); i++)
                values.Add(parameters.Get(i).GetOriginalValue());
            var rows = new ObjectStack2();
            rows.Add(values);
            var line = StringUtil.Join(rows, this.fieldDelimiter, false);
            this.WriteLine(line, false);
            return 1;
        }
        
        private void OpenWriter(string path)
        {
            lock (syncRoot)
            {
                // A second Connect while a writer is open keeps the existing writer.
                if (this.writer == null)
                {
                    // The true argument appends; the text is written in UTF-8.
                    this.writer = new System.IO.StreamWriter(path, true, System.Text.Encoding.UTF8);
                }
            }
        }
        
        private void WriteLine(string text, bool flush)
        {
            // syncRoot is static, so writes from every instance of this class are serialized
            // against one another.
            lock (syncRoot)
            {
                // Writes before Connect or after Disconnect, and null text, are dropped without
                // error.
                if (this.writer != null && text != null)
                {
                    this.writer.Write(text);
                    // A flushing write also closes the writer but leaves the field set, so later
                    // writes would go to a closed writer; both callers here pass false.
                    if (flush)
                    {
                        this.writer.Flush();
                        this.writer.Close();
                    }
                }
            }
        }
        
        private void CloseWriter()
        {
            lock (syncRoot)
            {
                if (this.writer != null)
                {
                    this.writer.Flush();
                    this.writer.Close();
                }
                // The field is cleared even when no writer was open, so Disconnect may be called
                // more than once.
                this.writer = null;
            }
        }
    }
}
