/*
 * Base for row queues that pull query results one page at a time. A subclass supplies FetchPage,
 * which gets the next page, and IsEmpty, which says whether another page can be fetched and nulls
 * CachedRows so the next GetPending fetches it. GetPending returns CachedRows while it is set. The
 * first fetched page is post-processed once: leading '@isschema' rows are split into SchemaRows,
 * or ColumnMetadata is built for exec, callable or unparsed queries, and rows are trimmed by mode
 * bits two and eight. Later pages pass through untouched.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using EvdeFen.Sql;

namespace SqlFunctions {
internal abstract class PagedQueryBase : IRowQueue {
    
    protected internal DataAccessBase Factory;
    protected internal StatementBase PagingOptions;
    protected internal CacheDataConnection Connection;
    protected internal SQLQuery Query;
    protected internal QueryParameterCollection Parameters;
    /// <summary>
    /// Bit flags tested through CacheFlags; on the first page, bit two yields an empty page and bit
    /// eight keeps only its first row.
    /// </summary>
    protected internal int Mode;
    protected internal Object Context;
    protected internal int Timeout;
    protected internal ExecuteMode Listener;
    protected internal ExtraInfoMap Arguments;
    /// <summary>
    /// Taken from the query at construction; value 1 together with the passthrough connection
    /// property disables the metadata-building branch on the first page.
    /// </summary>
    protected internal int CommandType;
    /// <summary>
    /// Running row count that subclasses add to as pages arrive, used in their final log line.
    /// </summary>
    protected internal int RowsReturned;
    /// <summary>
    /// Millisecond timestamp that subclasses set when page requests start.
    /// </summary>
    protected internal long StartTicks;
    /// <summary>
    /// False until GetPending has post-processed the first page; afterwards pages skip schema and
    /// mode handling.
    /// </summary>
    protected internal bool Prepared;
    /// <summary>
    /// Current page. While it is non-null, GetPending returns it without fetching, so subclasses
    /// null it before another page is wanted.
    /// </summary>
    protected internal ExpressionList<Binding> CachedRows;
    protected internal ExpressionList<Binding> SchemaRows;
    /// <summary>
    /// Metadata built only for the first page of exec, callable or statement-less queries;
    /// otherwise null.
    /// </summary>
    protected internal ColumnInfoCollection ColumnMetadata;
    public abstract bool IsEmpty();
    protected internal abstract ExpressionList<Binding> FetchPage();
    /// <summary>
    /// Stores the arguments as given and reads the command type from the query, so query must not
    /// be null. Prepared starts false so that the first GetPending post-processes its page.
    /// </summary>
    protected internal PagedQueryBase(DataAccessBase factory, CacheDataConnection connection, StatementBase options, SQLQuery query, QueryParameterCollection parameters, int mode, object context, int timeout, ExecuteMode listener, ExtraInfoMap arguments) {
        
        this.Factory = factory;
        this.Connection = connection;
        this.PagingOptions = options;
        this.Query = query;
        this.Parameters = parameters;
        this.Mode = mode;
        this.Context = context;
        this.Timeout = timeout;
        this.Listener = listener;
        this.Arguments = arguments;
        this.Prepared = false;

        this.CommandType = query.GetCommandType();
    }
    
    public ExpressionList<Binding> GetCompleted() {
        ExpressionList<Binding> schemaRows = this.SchemaRows;
        return schemaRows;
    }
    
    public ColumnInfoCollection GetInfo() {
        ColumnInfoCollection metadata = this.ColumnMetadata;
        return metadata;
    }
    

    
    /// <summary>
    /// Helper method to execute the query.
    /// </summary>
    /// <returns>The next <c>List</c> of data.</returns>
    public ExpressionList<Binding> GetPending() {
        ExpressionList<Binding> nx;
        // A non-null cache is returned as is, so repeated calls without IsEmpty return the same
        // page; after Enqueue it is an empty list.
        if (this.CachedRows != null) {
            return this.CachedRows;
        }
        
        
        
        nx = this.FetchPage();
        
        
        if (!this.Prepared) {
            // doSchema is true only for command type 1 when the PassthroughQueryName connection
            // property parses as true, with a missing value counting as false.
            bool doSchema = this.CommandType == 1 && Utilities.ParseBool(this.Connection.GetConnectionProperty(ProviderSettings.PassthroughQueryName), false);
            // The metadata branch applies to queries parsed with an exec or callable part, or with
            // no statement at all.
            bool doSchemaQuery = !doSchema &&
                    (this.Query.GetQuery().GetExec() != null ||
                    this.Query.GetQuery().GetCallable() != null ||
                    this.Query.GetQuery().GetStatement() == null)
                    ;
            
            // If we got back the results of the system proc that returns metadata describing 'schemas' (note: 'schemas' may actually map to
            // a database, catalog, schema, namespace, or collection, depending on the driver and what is supported), we should use that as the result set.
            if (this.HasSchemaMarker(nx)) {
                bool isSchemaReturnedMetadataSet = true; //keeps track if the first row has "@isschema" filled in and keeps reject the future rows even if the others have it
                
                this.SchemaRows = new ExpressionList<Binding>();
                ExpressionList<Binding> others = new ExpressionList<Binding>();
                int index = 0;
                // Rows with '@isschema' go to SchemaRows until the first row without it; from then
                // on every row goes to others, even if it carries the marker. Example: S, S, D, S
                // gives SchemaRows S, S and others D, S.
                while (index < nx.GetCount()) {
                    Binding row = nx.GetAt(index);
                    
                    if (isSchemaReturnedMetadataSet && row.GetString("@isschema")!=null) {
                        this.SchemaRows.Add(row);
                    }
                    else {
                        if (this.SchemaRows.GetCount() > 0) {
                            isSchemaReturnedMetadataSet = false;//others have been populated, stop checking for the first row isschema
                        }
                        others.Add(row);
                    }
                    index++;
                }
                
                // Skip schema rows if only getting the schema back.
                if (CacheFlags.HasBitTwo(this.Mode)) {
                    // Bit two leaves an empty page. Bit eight keeps only the first non-schema row,
                    // and when there is none, CachedRows is not assigned here.
                    this.CachedRows = new ExpressionList<Binding>();
                }
                else if (CacheFlags.HasBitEight(this.Mode)) {
                    if (others != null && others.GetCount() > 0) {
                        ExpressionList<Binding> nl = new ExpressionList<Binding>();
                        nl.Add(others.GetAt(0));
                    
                        this.CachedRows = nl;
                    }
                } else {
                    this.CachedRows = others;
                }
            }
            // Handling of procs that return only metadata, but not give it back a metadata resultset.
            
            else if (doSchemaQuery) {
                SqlTable table = null;

                if (this.Query.GetQuery().GetStatement() == null) {
                    // Without a parsed statement, the table name is the third token of the
                    // original text when at least three tokens exist; otherwise 'DUMMY' is used
                    // below so metadata can still be built.
                    SqlTokenizer st = new SqlTokenizer(this.Query.GetQuery().GetOriginal());
                    string[] pieces = ExpressionChecker.Tokenize(st);

                    if (pieces.Length >= 3) {
                        table = new SqlTable(pieces[2]);
                    }
                } else {
                    table = this.Query.GetQuery().GetStatement().GetTable();
                }

                if (table == null) {
                    table = new SqlTable("DUMMY");
                }

                // Metadata comes from the procedure's parameters plus the names found in the
                // fetched rows.
                this.ColumnMetadata = this.BuildColumnMetadata(table.GetCatalog(), table.GetSchema(), table.GetName(), nx);

                // Skip schema rows if only getting the schema back.
                if (CacheFlags.HasBitTwo(this.Mode)) {
                    this.CachedRows = new ExpressionList<Binding>();
                }
                else if (CacheFlags.HasBitEight(this.Mode)) {
                    // Same bit-eight rule: one first row, or no assignment for an empty page,
                    // leaving CachedRows as FetchPage left it.
                    if (nx != null && nx.GetCount() > 0) {
                        ExpressionList<Binding> nl = new ExpressionList<Binding>();
                        nl.Add(nx.GetAt(0));
                        
                        this.CachedRows = nl;
                    }
                } else {
                    this.CachedRows = nx;
                }    
            }
            // Skip results if only getting the schema back.
            else if (CacheFlags.HasBitTwo(this.Mode)) {
                this.CachedRows = new ExpressionList<Binding>();
            }
            // If only the next page has been requested, we should retrieve the schema (so we can extract the next page token), but not return 
            // the schema in our result set.
            else if (CacheFlags.HasBitEight(this.Mode)) {
                if (nx != null && nx.GetCount() > 0) {
                    ExpressionList<Binding> nl = new ExpressionList<Binding>();
                        nl.Add(nx.GetAt(0));
                    
                        this.CachedRows = nl;
                }
            }
            else {
                this.CachedRows = nx;
            }
            // Set only here, so schema splitting and mode trimming never run on later pages.
            this.Prepared = true;
        } else {
            // Later pages are cached as fetched; the result can be null when FetchPage returns
            // null.
            this.CachedRows = nx;
        }
        return this.CachedRows;
    }
    
    /// <summary>
    /// Runs the request through a RetryingOperation and throws the first collected error; any
    /// further errors are dropped.
    /// </summary>
    protected internal static void ThrowIfError(QueryRequestBase request) {
        Asn1Codec.RetryingOperation executor = new Asn1Codec.RetryingOperation(request.GetConnection(), request);
        executor.Execute();
        
        Asn1Codec.TypedList<Asn1Codec.FilterCondition3> errors = executor.GetErrors();
        if (errors.GetCount() > 0) {
            throw errors.Get(0);
        }
    }
    
    /// <summary>
    /// Reads all items from an executor that has already been started and converts them to rows. If
    /// the executor reports errors, the first is thrown and the rows already read are discarded.
    /// </summary>
    protected internal ExpressionList<Binding> CollectRows(Asn1Codec.RetryingOperation executor) {
        
        ExpressionList<Binding> rows = QueryRequestBase.ToRows(executor.ReadItems());
        Asn1Codec.TypedList<Asn1Codec.FilterCondition3> errors = executor.GetErrors();
        
        if (errors.GetCount() > 0) {
            throw errors.Get(0);
        }
        
        return rows;
    }
    
    

    /// <summary>
    /// Returns a new map so a caller can add a page token without changing the shared Arguments. A
    /// null source gives an empty map; otherwise each key is put with the value the source returns
    /// for it.
    /// </summary>
    protected internal static ExtraInfoMap CloneArguments(ExtraInfoMap source) {
        ExtraInfoMap copy = null;
        if (source == null) {
            return new ExtraInfoMap();
        } else {
            copy = new ExtraInfoMap();
            ListEnumerator keys = source.GetKeys();
            while (keys.HasMore()) {
                object key = keys.NextItem();
                copy.Put(key, source.Get(key));
            }
            return copy;
        }
    }
    
    

    /// <summary>
    /// Clears the cached page in place rather than nulling it, so a following GetPending returns
    /// the empty list instead of fetching.
    /// </summary>
    public virtual void Enqueue() {
        if (this.CachedRows != null) {
            this.CachedRows.Clear();
        }
    }
    
    /// <summary>
    /// Only the first row is inspected. A NamedException from GetString counts as no marker, and
    /// null or empty input returns false.
    /// </summary>
    protected internal bool HasSchemaMarker(ExpressionList<Binding> rows) {
        if (rows != null) {
            if (rows.GetCount() > 0) {
                Binding first = rows.GetAt(0);
                try {
                    if (first.GetString("@isschema") != null) {
                        return true;
                    }
                } catch (NamedException) {
                }
            }
        }
        return false;
    }
    
    
    /// <summary>
    /// Builds string-typed column metadata. Procedure parameters with type code 4 come first, with
    /// their own size, ordinal and type name. Then, if the first row is an array, its sorted
    /// hashtable keys become columns; otherwise every name of every row does. Names stay unique
    /// ignoring case, and 'rows@next' never becomes a column. Row-derived columns use size 2000 and
    /// ordinals counted from 0, separate from parameter ordinals.
    /// </summary>
    private ColumnInfoCollection BuildColumnMetadata(string catalog, string schema, string table, ExpressionList<Binding> rows) {
        ParameterInfoList procParams = this.Connection.GetProcedureParameterSet(catalog, schema, table);
        ExpressionList<ColumnInfo> columns = new ExpressionList<ColumnInfo>();
        string catalogName, schemaName;
        int ordinal;
        ExpressionList<string> names = new ExpressionList<string>();
        int index;
        string procName, paramName;
        int size;
        string typeName;
        Hashtable hash;
        HashtableKeyComparer keys;
        string key;
        Binding row;
        string[] rowNames;
        int nameIndex;
        string name;
        int valueCount;
        string countColumn;
        int valueIndex;
        string columnName;
        if (procParams.Count() > 0) {
            for (index = 0; index < procParams.Count(); index++) {
                if (procParams.ParamTypeAt(index) == 4) {
                    catalogName = procParams.CatalogNameAt(index);
                    schemaName = procParams.SchemaNameAt(index);
                    procName = procParams.ProcedureNameAt(index);
                    paramName = procParams.ParameterNameAt(index);
                    size = procParams.ColumnSizeAt(index);
                    ordinal = procParams.OrdinalAt(index);
                    typeName = SqlMetadataHelper.TypeCodeToName(procParams.DataTypeAt(index));
                    columns.Add(SqlMetadataHelper.CreateColumnFull(catalogName, schemaName, procName, paramName, size + "", ordinal, typeName, false, true, null, "", "", "", false, null, false));
                    names.Add(paramName);
                }
            }
        }
        // A null catalog or schema from the table falls back to the connection's current names.
        catalogName = catalog;
        if (catalogName == null) {
            catalogName = this.Connection.GetCatalogName();
        }
        schemaName = schema;
        if (schemaName == null) {
            schemaName = this.Connection.GetSchemaName();
        }
        ordinal = 0;
        hash = null;
        // Only the first row decides between the hashtable path and the per-row name path.
        if (rows != null && rows.GetCount() > 0 && rows.GetAt(0).IsArray()) {
            hash = rows.GetAt(0).GetHashtable();
        }
        if (hash != null) {
            keys = new HashtableKeyComparer(hash);
            keys.Sort();
            for (index = 0; index < keys.Count(); index++) {
                key = keys.GetAt(index);
                if (!Utilities.EqualsIgnoreCase(key, "rows@next") && !this.ContainsName(names, key)) {
                    columns.Add(SqlMetadataHelper.CreateColumnFull(catalogName, schemaName, table, keys.GetAt(index), "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    names.Add(key);
                }
            }
        } else if (rows != null) {
            ItemEnumerator<Binding> cursor = rows.GetCursor();
            try {
                while (cursor.MoveNext()) {
                    row = cursor.Current;
                    rowNames = row.GetNames();
                    for (nameIndex = 0; nameIndex < rowNames.Length; nameIndex++) {
                        name = rowNames[nameIndex];
                        // A name with several values yields a count column 'name#' plus 'name#1'
                        // to 'name#n'. For example, three values of 'tag' give 'tag#', 'tag#1',
                        // 'tag#2' and 'tag#3'. A name with zero values gives no column.
                        valueCount = hash == null ? row.GetValueCount(name) : 1;
                        // When the connection suppresses errors, a multi-valued name collapses to
                        // one plain column.
                        if (this.Connection.IsSuppressingErrors()) {
                            valueCount = valueCount > 0 ? 1 : 0;
                        }
                        if (valueCount > 1) {
                            countColumn = name + "#";
                            if (!this.ContainsName(names, countColumn)) {
                                columns.Add(SqlMetadataHelper.CreateColumnFull(catalogName, schemaName, table, countColumn, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                names.Add(countColumn);
                            }
                        }
                        for (valueIndex = 0; valueIndex < valueCount; valueIndex++) {
                            if (valueCount > 1) {
                                columnName = name + "#" + Utilities.IntToString((valueIndex + 1));
                            } else {
                                columnName = name;
                            }
                            
                            if (Utilities.EqualsIgnoreCase(columnName, "rows@next")) {
                                continue;
                            }
                            
                            if (!this.ContainsName(names, columnName)) {
                                columns.Add(SqlMetadataHelper.CreateColumnFull(catalogName, schemaName, table, columnName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                names.Add(columnName);
                            }
                        }
                    }
                }
            } finally {
                if (cursor != null) {
                    ((System.IDisposable) cursor).Dispose();
                }
            }
        }
        return new ColumnInfoCollection(columns.ToTypedArray(typeof(ColumnInfo)));
    }
    
    /// <summary>
    /// Case-insensitive linear search, so each check costs time proportional to the names already
    /// added.
    /// </summary>
    private bool ContainsName(ExpressionList<string> names, string name) {
        ItemEnumerator<string> cursor = names.GetCursor();
        try {
            while (cursor.MoveNext()) {
                string existing = cursor.Current;
                if (Utilities.EqualsIgnoreCase(existing, name)) {
                    return true;
                }
            }
        } finally {
            if (cursor != null) {
                ((System.IDisposable) cursor).Dispose();
            }
        }
        return false;
    }
}
}
