/*
 * Runs a parsed statement through one data access: the one given to SetDataAccess, or else a cache
 * data access that PrepareParser opens and CloseResources disconnects. CreateResultSet sends any
 * non-select statement through unchanged. A select first gets the columns of its source tables
 * from BuildColumnMap and has its wildcards expanded. It then passes through three
 * clone-and-modify steps (source resolution, column name shortening from the schema options,
 * schema rewriting) before it runs. BuildResultStatement then pairs the expanded select with the
 * result's metadata so that SqlRecordReader presents the rows with the expanded columns.
 */
namespace Asn1Codec {
    using System;
    using System.Collections;
    using System.Data;

    using EvdeFen.Sql;

    /// <summary>
    /// Runs statements against the cache data access and rewrites select queries so that
    /// their tables and columns match the cached schema.
    /// </summary>
    public class QueryRewriter : BaseDataStatement {
        /// <summary>
        /// The prefixes of JSON functions.
        /// </summary>
        private static readonly string[] JsonFunctionPrefixes = new string[] { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT",
            "JSON_MAX", "JSON_MIN", "JSON_SUM" };

        /// <summary>
        /// The cache data access opened by this statement when no data access was set.
        /// </summary>
        private EvdeFen.Sql.IDataAccess cacheAccess;
        /// <summary>
        /// Declares the function resolver of this data provider.
        /// </summary>
        private readonly EvdeFen.Sql.IFunctionResolver functionResolver = new FunctionResolver();
        /// <summary>
        /// Declares the parser of the query after the expansion of wildcards.
        /// </summary>
        private EvdeFen.Sql.SqlParser expandedParser;
        /// <summary>
        /// Declares the table columns obtained.
        /// </summary>
        private TypedHashtable<string, ColumnInfoCollection> columnMap;
        /// <summary>
        /// Its Slot holds the schema options. PrepareParser refreshes it on each call, and
        /// ExecuteSelect reads the column name length limit and the vowel setting from it, so
        /// PrepareParser has to run before a select is executed.
        /// </summary>
        private DsaSplitKey.DsaNameHolder cacheSettings = new DsaSplitKey.DsaNameHolder();

        /// <summary>
        /// Passed to ColumnVisitor in ApplySourceResolution and queried by BuildResultStatement.
        /// Both lookups return null and Register keeps nothing, so IsServerSideFunction is the one
        /// member whose answer depends on its input.
        /// </summary>
        internal sealed class FunctionResolver : EvdeFen.Sql.IFunctionResolver
        {
            public EvdeFen.Sql.IFunction ResolveFunction(string name)
            {
                return null;
            }
            public EvdeFen.Sql.IFunction GetRegisteredFunction(string name)
            {
                return null;
            }
            public void Register(EvdeFen.Sql.IFunction function)
            {
            }
            /// <summary>
            /// Returns false as soon as StringUtil.ru holds for the name and one of the six
            /// JsonFunctionPrefixes entries, and true when it holds for none of them.
            /// </summary>
            public bool IsServerSideFunction(string source, string name)
            {
                for (int i = 0; i < QueryRewriter.JsonFunctionPrefixes.Length; ++i)
                {
                    if (StringUtil.ru(name, QueryRewriter.JsonFunctionPrefixes[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public QueryRewriter() : base()
        { }

        //
        // Properties.
        //

        /// <summary>
        /// Sets the data access used to run the statement instead of the cache data access.
        /// </summary>
        public void SetDataAccess(EvdeFen.Sql.IDataAccess value)
        {
            // Once set, GetDataAccess returns this instead of the cache access, and PrepareParser
            // no longer opens a cache access if none is open yet; a cache access opened earlier
            // stays open until CloseResources.
            this.SecondaryAccess = value;
        }
        //
        // Methods.
        //

        /// <summary>
        /// Releases all resources used by this statement.
        /// </summary>
        public override void CloseResources()
        {
            // Only the cache access this statement opened is disconnected; a data access passed to
            // SetDataAccess is left as it is.
            if (cacheAccess != null)
            {
                cacheAccess.Disconnect();
            }

            // Clearing the field lets a later PrepareParser open and connect a fresh cache access,
            // since it only does so while cacheAccess is null.
            cacheAccess = null;
            base.CloseResources();
        }


        /// <summary>
        /// Gets the columns of the source tables of the query, keyed by table name.
        /// </summary>
        protected internal override TypedHashtable<string, ColumnInfoCollection> BuildColumnMap()
        {
            // The map is built once and kept in columnMap, so later calls return the same map
            // without asking the data access again.
            if (this.columnMap == null)
            {
                TypedHashtable<string, ColumnInfoCollection> map = new TypedHashtable<string, ColumnInfoCollection>();

                // Every source table of the parsed statement is looked up in turn; the finally
                // block disposes the enumerator even when a column lookup throws.
                System.Collections.Generic.IEnumerator<EvdeFen.Sql.SqlTable> temp = EvdeFen.Sql.SqlUtilities.GetSourceTables(this.Parser.GetStatement()).GetEnumerator();
                try
                {
                    while (temp.MoveNext())
                    {
                        EvdeFen.Sql.SqlTable table = temp.Current;
                        object catalog = table.GetCatalog();
                        object schema = table.GetSchema();
                        object name = table.GetName();

                        // A catalog or schema that is null or not a string is replaced by the
                        // cachecatalog or cacheschema connection property, so unqualified tables
                        // are looked up in the cache's catalog and schema.
                        if (catalog as string == null)
                        {
                            catalog = this.ConnectionContext.GetConnectionProperty("cachecatalog");
                        }
                        if (schema as string == null)
                        {
                            schema = this.ConnectionContext.GetConnectionProperty("cacheschema");
                        }

                        EvdeFen.Sql.ColumnInfo[] columns = this.GetDataAccess().GetColumns((string)catalog, schema as string, name as string);
                        // Tables for which the data access returns null or no columns are left out
                        // of the map; if that happens for every table, ExecuteSelect fails with
                        // "Unable to get schema.".
                        if (columns != null && columns.Length > 0)
                        {
                            // The key comes from GetPathPart applied to the table name alone, not
                            // from the catalog or schema used for the lookup.
                            map.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(table.GetName(), 739, 724), new ColumnInfoCollection(columns));
                        }
                    }
                }
                finally
                {
                    if (temp is System.IDisposable)
                        ((System.IDisposable)temp).Dispose();
                }
                this.columnMap = map;
            }
            return this.columnMap;
        }

        /// <summary>
        /// Validates the query of this statement.
        /// </summary>
        protected internal override void OnInitialize()
        {
            // Both failures use the same message: a missing parser is reported with <NULL> in
            // place of the query text, while a parser whose statement is null reports its original
            // text.
            if (this.Parser == null)
            {
                throw ErrorFactory2.Y("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
            }

            if (this.Parser.GetStatement() == null)
            {
                throw ErrorFactory2.Y("ExecutionException", "Invalid query [{0}].", new object[] { this.Parser.GetOriginal() });
            }
        }

        /// <summary>
        /// Reads the cache settings and opens the cache data access when no data access was set.
        /// </summary>
        protected internal override void PrepareParser()
        {
            // The schema options are read on every call, but a cache access is opened and
            // connected only once, and only while no data access has been set through
            // SetDataAccess.
            this.cacheSettings.Slot = this.ConnectionContext.GetSchemaOptions();

            if (this.SecondaryAccess == null && this.cacheAccess == null)
            {
                this.cacheAccess = this.ConnectionContext.CreateCacheDataAccess(true);
                this.cacheAccess.Connect();
            }
        }

        /// <summary>
        /// Runs the query and returns its rows.
        /// </summary>
        /// <remarks>
        /// Select queries are rewritten for the cache; other statements run as they are.
        /// </remarks>
        protected internal override EvdeFen.Sql.IResultSet CreateResultSet()
        {
            // A non-null GetSelect picks the rewriting path in ExecuteSelect; every other
            // statement goes to ExecuteStatement and runs as parsed.
            return this.Parser.GetSelect() != null ? this.ExecuteSelect() : this.ExecuteStatement();
        }

        /// <summary>
        /// Wraps the result and makes it the active session of the connection.
        /// </summary>
        /// <param name="rst">
        /// The result information associated with this data operation.
        /// </param>
        protected internal override EvdeFen.Sql.IResultSet WrapResultSet(EvdeFen.Sql.IResultSet rst)
        {
            // The caller gets the base-wrapped result; the ResultSetWrapper built over it, with
            // this statement's table and parser, is only registered as the connection's active
            // session.
            rst = base.WrapResultSet(rst);

            ResultSetWrapper wrapper = new ResultSetWrapper(this.ConnectionContext, this.GetTable2(), this.Parser);
            wrapper.SetReader(rst);
            this.ConnectionContext.SetActiveSession(wrapper);

            return rst;
        }

        private EvdeFen.Sql.IResultSet ExecuteStatement()
        {
            // Runs the original parser with this statement's CommandType, parameters and behavior;
            // no column map, expansion or renaming is involved.
            return this.GetDataAccess().ExecuteQuery(new EvdeFen.Sql.SQLQuery(this.Parser, this.CommandType), this.Parameters, this.Behavior);
        }

        private EvdeFen.Sql.IResultSet ExecuteSelect()
        {
            // Fills columnMap if needed. The check below then rejects the select when no source
            // table produced columns, because wildcard expansion works from that map.
            this.BuildColumnMap();

            if (this.columnMap == null || this.columnMap.GetCount() == 0)
            {
                throw ErrorFactory2.Y("ExecutionException", "Unable to get schema.", new object[0]);
            }

            // The expanded parser is kept in a field because each rewrite step below clones before
            // changing anything, so the expanded statement is still as it was when
            // BuildResultStatement reads it after the query runs.
            this.expandedParser = AsteriskExpander.ExpandParser(this.Parser, this.columnMap, null);

            // copy parser to preserve it.
            EvdeFen.Sql.SqlParser temp = QueryRewriter.ApplySourceResolution(this.expandedParser, functionResolver);
            // The shortened names and the cacheschema schema change only the query sent to the
            // data access; the columns given back to the caller come from the expanded statement
            // and the result metadata.
            temp = QueryRewriter.ShortenColumnNames(temp, this.cacheSettings.Slot.ColumnNameMaxLength, this.cacheSettings.Slot.ColumnNameIncludesVowels);
            temp = QueryRewriter.ApplyCacheSchema(temp, this.ConnectionContext.GetConnectionProperty("cacheschema"));

            EvdeFen.Sql.IResultSet results = 
                this.GetDataAccess().ExecuteQuery(new EvdeFen.Sql.SQLQuery(temp, 1), this.Parameters, this.Behavior);

            // The cast relies on GetSelect having been non-null in CreateResultSet; the result's
            // metadata is matched to the expanded columns by position.
            EvdeFen.Sql.SqlStatement stmt = this.BuildResultStatement((EvdeFen.Sql.SqlSelectStatement)this.expandedParser.GetStatement(), results.GetMetadata());

            return new SqlRecordReader(results, stmt, this.ConnectionContext);
        }
    
        /// <summary>
        /// Builds a new select whose columns line up one-to-one with the expanded select's columns,
        /// in a form the result can be read by. General columns keep their names and get a resolved
        /// table name. Constant, operation and subquery columns become plain columns named from the
        /// metadata at the same index, and formula columns depend on IsServerSideFunction. A second
        /// pass attaches metadata. When both lists are present their counts must match: for
        /// example, 3 select columns against 2 metadata entries throws "Invalid query".
        /// </summary>
        private EvdeFen.Sql.SqlStatement BuildResultStatement(SqlSelectStatement select, ColumnInfo[] columns)
        {
            if (columns != null && select != null && select.GetColumns() != null && columns.Length != select.GetColumns().Size())
            {
                throw ErrorFactory2.Y("ExecutionException", "Invalid query [{0}].", new object[] { this.Parser.GetOriginal() });
            }
            // The new statement has no dialect and takes the tables of the expanded select; its
            // columns are added below in the same order as the old ones.
            SqlSelectStatement newselect = new SqlSelectStatement((Dialect)null);
            newselect.SetTables(select.GetTables());
            newselect.SetColumns(new SqlCollection<SqlColumn>());

            SqlCollection<SqlColumn> oldcolumns = select.GetColumns();
            SqlCollection<SqlColumn> newColumns = newselect.GetColumns();

            //
            // Add each column
            //
            int i;
            int size = select.GetColumns().Size();
            for (i = 0; i < size; i++)
            {
                ColumnInfo ci = columns[i];
                SqlColumn oc = oldcolumns.Get(i);
                SqlColumn nc = oc;

                if (oc is SqlGeneralColumn)
                {
                    object stable = oc.GetTable();
                    ISqlCloneable tableObj = stable as ISqlCloneable;
                    // Only a SqlTable is rebuilt, with both its name and its alias set to what
                    // GetResolvedTableName returns for its name; any other table object ends up as
                    // a null table, because the as SqlTable cast below yields null for it.
                    if (stable is SqlTable)
                    {
                        string resolvedName = select.GetResolvedTableName(((SqlTable)stable).GetName());
                        tableObj = new SqlTable(((SqlTable)stable).GetCatalog(), ((SqlTable)stable).GetSchema(), resolvedName, resolvedName);
                    }
                    nc = new SqlGeneralColumn(tableObj as SqlTable, oc.GetColumnName(), oc.GetAlias());
                }
                else if(oc is SqlConstantColumn || oc is SqlOperationColumn)
                {
                    // The source computes constants and operations, so they are read back as plain
                    // columns under the name and alias that the result metadata gives for this
                    // position.
                    nc = new SqlGeneralColumn((SqlTable)null, ci.GetColumnName(), ci.GetColumnAlias());
                }
                else if(oc is SqlSubQueryColumn)
                {
                    // A subquery column is read back only by its alias in the result metadata.
                    nc = new SqlGeneralColumn(ci.GetColumnAlias());
                }
                else if (oc is SqlFormulaColumn)
                {
                    // server-side functions are read as plain columns
                    if (functionResolver.IsServerSideFunction(null, oc.GetColumnName()))
                    {
                        nc = new SqlGeneralColumn((SqlTable)null, ci.GetColumnName(), ci.GetColumnAlias());
                    }
                    else
                    {
                        // Here the column stays the same formula column object. Its first
                        // parameter, which must be a SqlGeneralColumn or the cast throws, is
                        // replaced by a copy whose table carries the resolved table name; a
                        // formula with no parameters is kept unchanged.
                        SqlCollection<SqlExpression> colparams = ((SqlFormulaColumn)oc).GetParameters();
                        if (colparams.Size() > 0)
                        {
                            SqlGeneralColumn ct = (SqlGeneralColumn)colparams.Get(0);

                            // Catalog, schema and table stay null when the parameter's table is
                            // not a SqlTable.
                            string catalogNm = null, schemaNm = null, tableNm = null;
                            object sqlObj = ct.GetTable();
                            if (sqlObj is SqlTable)
                            {
                                catalogNm = ((SqlTable)sqlObj).GetCatalog();
                                schemaNm = ((SqlTable)sqlObj).GetSchema();
                                tableNm = select.GetResolvedTableName(((SqlTable)sqlObj).GetName());
                            }

                            colparams.Set(0, new SqlGeneralColumn(new SqlTable(catalogNm, schemaNm, tableNm),
                                ct.GetColumnName(), ct.GetAlias()));
                        }
                    }
                }
                newColumns.Add(nc);
            }

            // The resolver is built lazily for the first formula column: the registry is filled
            // from the new select and the whole statement is visited once, after which each
            // formula column is visited on its own.
            ColumnMetadataResolver resolver = null;
            size = newColumns.Size();
            for (i = 0; i < size; i++)
            {
                ColumnInfo ci = columns[i];
                SqlColumn sqlColumn = newColumns.Get(i);

                // Only the formula columns kept by the first pass are still SqlFormulaColumn here;
                // they go to the resolver instead of getting a copy of the result's ColumnInfo.
                if (sqlColumn is SqlFormulaColumn)
                {
                    if (resolver == null)
                    {
                        FormulaRegistry registry = new FormulaRegistry(this.ConnectionContext);
                        registry.RegisterFormulas(newselect);

                        resolver = new ColumnMetadataResolver(this.ConnectionContext, registry, (string)null, (string)null, (string)null, (TypedHashtable<string, ColumnInfoCollection>)null);

                        resolver.Visit((SqlStatement)newselect);
                    }
                    resolver.Visit(sqlColumn);
                }
                else
                {
                    // Other columns get a copy of the result's ColumnInfo at the same index,
                    // except that the column name and alias come from the new column, so callers
                    // see the expanded names rather than the shortened ones sent to the source.
                    sqlColumn.SetMetadata(new SqlColumnMeta(new ColumnInfo(ci.GetOrdinal(), ci.GetId(), 
                                    ci.GetCatalogName(), ci.GetSchemaName(), ci.GetTableName(), ci.GetTableAlias(),
                                    sqlColumn.GetColumnName(), sqlColumn.GetAlias(), ci.GetDataType(), ci.GetColumnSize(),
                                    ci.GetPrecision(), ci.GetScale(), ci.GetDataTypeName(), ci.GetIsDbGenerated(), 
                                    ci.GetIsOwnedByDB(), ci.GetIsHidden(), ci.GetIsNullable(), ci.GetIsReadonly(), ci.GetIsKey(),
                                    ci.GetIsAutoIncrement(), ci.GetDescription(), ci.GetReference(), ci.GetExtraInfo())));
                }
            }
            return newselect;
        }

    
        /// <summary>
        /// Gets the data access that runs the statement.
        /// </summary>
        /// <returns>
        /// The data access that was set, or else the cache data access.
        /// </returns>
        private EvdeFen.Sql.IDataAccess GetDataAccess()
        {
            return (this.SecondaryAccess == null ? this.cacheAccess : this.SecondaryAccess);
        }

        // copy parser to preserve it.
        private static EvdeFen.Sql.SqlParser ApplySourceResolution(EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.IFunctionResolver resolveFunction)
        {
            // Works on a clone so the parser passed in is left unchanged, then runs ColumnVisitor
            // over the copy with the SourceResolvesFunctions, SourceResolvesAliases and
            // SourceResolvesConstantColumns options turned on.
            parser = (EvdeFen.Sql.SqlParser)parser.Clone();

            EvdeFen.Sql.DbOptionBuilder builder = new EvdeFen.Sql.DbOptionBuilder();
            builder.Config(EvdeFen.Sql.DbOptions.SourceResolvesFunctions, true);
            builder.Config(EvdeFen.Sql.DbOptions.SourceResolvesAliases, true);
            builder.Config(EvdeFen.Sql.DbOptions.SourceResolvesConstantColumns, true);

            EvdeFen.Sql.SqlModifier modifier = new ColumnVisitor(parser, resolveFunction, builder.Build());

            modifier.Modify(parser);

            return parser;
        }

        private static EvdeFen.Sql.SqlParser ShortenColumnNames(EvdeFen.Sql.SqlParser parser, int maxLength, bool keepVowels)
        {
            // Clones and modifies only when a limit is set or vowels are to be dropped. For
            // example, maxLength 0 with keepVowels true returns the same parser object, while
            // maxLength 30 with keepVowels true returns a clone processed by ColumnResolver with a
            // limit of 30 and vowel removal off.
            if (maxLength > 0 || !keepVowels)
            {
                parser = (EvdeFen.Sql.SqlParser)parser.Clone();

                ColumnResolver modifier = new ColumnResolver();
                modifier.SetMaxLength(maxLength);
                modifier.SetRemoveVowels(!keepVowels);
                modifier.Modify(parser);
            }

            return parser;
        }

        private static EvdeFen.Sql.SqlParser ApplyCacheSchema(EvdeFen.Sql.SqlParser parser, string schema)
        {
            // When StringUtil.aR is false for the schema, a clone has its tables rewritten by
            // TableNameRewriter with that schema and a null catalog; otherwise the parser passes
            // through as it is.
            if (!StringUtil.aR(schema))
            {
                parser = (EvdeFen.Sql.SqlParser)parser.Clone();

                TableNameRewriter modifier = new TableNameRewriter();
                modifier.SetFlags(7);
                modifier.SetCatalog(null);
                modifier.SetSchema(schema);
                modifier.Modify(parser);
            }

            return parser;
        }

        /// <summary>
        /// Holds formulas for the JSON-prefixed formula columns of one select; BuildResultStatement
        /// fills it from the new select and hands it to the ColumnMetadataResolver.
        /// </summary>
        internal sealed class FormulaRegistry : FormulaLookup
        {
            private TypedHashtable<string, EvdeFen.Sql.IFormula> formulas;
            private ConnectionFlags2.Slot connectionSlot;

            public FormulaRegistry(ApiServerConnectionBase connection)
            {
                this.connectionSlot.State = connection;

                this.formulas = new TypedHashtable<string, EvdeFen.Sql.IFormula>();
            }

            public void RegisterFormulas(SqlSelectStatement select)
            {
                ConnectionObserver.ResetTable<System.Collections.Hashtable>(this.formulas, 436, 488);

                SqlCollection<SqlColumn> columns = select.GetColumns();
                int i = 0;
                int count = columns.Size();

                while (i < count)
                {
                    if (columns.Get(i) is SqlFormulaColumn)
                    {
                        SqlFormulaColumn fc = (SqlFormulaColumn)columns.Get(i);

                        string name = fc.GetColumnName();

                        // Each prefix for which StringUtil.ru holds creates a formula from the
                        // connection, the select and the column, and stores it under the
                        // StringUtil.Rl form of the column's alias.
                        for (int j = 0; j < QueryRewriter.JsonFunctionPrefixes.Length; ++j)
                        {
                            if (StringUtil.ru(name, QueryRewriter.JsonFunctionPrefixes[j]))
                            {
                                System.IConvertible key = StringUtil.Rl(fc.GetAlias());

                                EvdeFen.Sql.IFormula formula = SqlFormula.Create(this.connectionSlot.State, select, fc, 
                                    select.GetTableName(), null, null);

                                this.formulas.Put(key as string, formula);
                            }
                        }
                    }
                    i++;
                }
            }

            public EvdeFen.Sql.IFormula FindFormula(string name)
            {
                // The name is turned into a key with StringUtil.Rl, the same way aliases are in
                // RegisterFormulas; a name with no entry gives null.
                System.IConvertible key = StringUtil.Rl(name);
                object temp;

                if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(this.formulas, (object)key as 
                    string, 728, 743))
                {
                    temp = this.formulas.Get2((object)key as string);
                }
                else
                {
                    temp = null;
                }

                return (EvdeFen.Sql.IFormula)temp;
            }

            public EvdeFen.Sql.SqlValue FindValue(string name)
            {
                // No values are provided; every lookup returns null.
                return null;
            }
        }
    }
}
