/*
 * Wraps another data-access node in a chain and passes most calls down to it. When there is no
 * inner node, it returns a neutral default instead. ExecuteQuery is the exception: it clones and
 * rewrites select queries with ColumnVisitor, binds parameters and forwards the rewritten query.
 * It then groups the returned column metadata by table, resolves formulas and column metadata
 * against the statement, and wraps the result in a NumberParser. Union selects take a separate
 * path that builds a synthetic select from the result metadata. SetConnection must run before
 * ExecuteQuery, NormalizeParser or GetDbOption, because each of them reads the stored connection.
 */
using System;
using System.Collections;
using System.Data.Common;
using EvdeFen.Sql;
using MelmeTro;
using MelmeTro.includes;
using MelmeTro.pub;
using Asn1Codec;

namespace Asn1Codec
{
    /// <summary>
    /// A chain node: the constructor links it to the next node, SetConnection pushes the shared
    /// connection down the chain, and calls fall back to empty or default values at the end of the
    /// chain.
    /// </summary>
    public class DelegatingDataAccess : IDataAccess, IDataNode
    {
        /// <summary>
        /// The node that wraps this one; the outer node's constructor sets it through SetParent.
        /// </summary>
        protected internal IDataNode parent;

        /// <summary>
        /// The next node in the chain; null marks the end of the chain, where the forwarding
        /// methods return their defaults.
        /// </summary>
        protected internal IDataAccess inner;

        /// <summary>
        /// Set only by SetConnection; the formula registry, the metadata resolver and the result
        /// wrappers all use it.
        /// </summary>
        protected internal ApiServerConnectionBase connection;

        /// <summary>
        /// Links the inner node back to this one so the chain can be walked both ways: for new
        /// A(new B(null)), B's parent becomes A and A's inner becomes B.
        /// </summary>
        public DelegatingDataAccess(IDataAccess next)
        {
            this.inner = next;

            if (this.inner != null)
            {
                this.inner.SetParent(this);
            }
        }

        public void SetParent(IDataNode node)
        {
            this.parent = node;
        }

        public IDataNode GetParent()
        {
            return this.parent;
        }

        /// <summary>
        /// The cast throws if the connection is not an ApiServerConnectionBase; forwarding the same
        /// object down the chain makes every node share one connection.
        /// </summary>
        public void SetConnection(IDataConnection conn)
        {
            this.connection = (ApiServerConnectionBase)conn;

            if (this.inner != null)
            {
                this.inner.SetConnection(conn);
            }
        }

        /// <summary>
        /// Reads the connection stored by SetConnection, so it needs that call first.
        /// </summary>
        public DbOption GetDbOption()
        {
            return this.connection.GetDbOption();
        }

        /// <summary>
        /// At the end of the chain, auto-commit is reported as on.
        /// </summary>
        public bool GetAutoCommit()
        {
            if (this.inner != null)
            {
                return this.inner.GetAutoCommit();
            }

            return true;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            if (this.inner != null)
            {
                this.inner.SetAutoCommit(autoCommit);
            }
        }

        /// <summary>
        /// Transaction calls do nothing when there is no inner node.
        /// </summary>
        public void BeginTransaction()
        {
            if (this.inner != null)
            {
                this.inner.BeginTransaction();
            }
        }

        public void CommitTransaction()
        {
            if (this.inner != null)
            {
                this.inner.CommitTransaction();
            }
        }

        public void RollbackTransaction()
        {
            if (this.inner != null)
            {
                this.inner.RollbackTransaction();
            }
        }

        /// <summary>
        /// At the end of the chain, the isolation level is reported as 0.
        /// </summary>
        public int GetIsolationLevel()
        {
            if (this.inner != null)
            {
                return this.inner.GetIsolationLevel();
            }

            return 0;
        }

        public void SetIsolationLevel(int level)
        {
            if (this.inner != null)
            {
                this.inner.SetIsolationLevel(level);
            }
        }

        public void Reset() { }

        /// <summary>
        /// The metadata lookups return empty arrays rather than null at the end of the chain, so
        /// callers can loop over the result without a null check.
        /// </summary>
        public string[] GetCatalogs()
        {
            if (this.inner != null)
            {
                return this.inner.GetCatalogs();
            }

            return new string[0];
        }

        public SchemaInfo[] GetSchemas(string catalog)
        {
            if (this.inner != null)
            {
                return this.inner.GetSchemas(catalog);
            }

            return new SchemaInfo[0];
        }

        public TableInfo[] GetTables(string catalog, string schema, string table)
        {
            if (this.inner != null)
            {
                return this.inner.GetTables(catalog, schema, table);
            }

            return new TableInfo[0];
        }

        public TableInfo[] GetViews(string catalog, string schema, string view)
        {
            if (this.inner != null)
            {
                return this.inner.GetViews(catalog, schema, view);
            }

            return new TableInfo[0];
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            if (this.inner != null)
            {
                return this.inner.GetColumns(catalog, schema, table);
            }

            return new ColumnInfo[0];
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            if (this.inner != null)
            {
                return this.inner.GetIndexes(catalog, schema, table);
            }

            return new IndexInfo[0];
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            if (this.inner != null)
            {
                return this.inner.GetProcedures(catalog, schema, procedure);
            }

            return new SpInfo[0];
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
        {
            if (this.inner != null)
            {
                return this.inner.GetProcedureParameters(catalog, schema, procedure);
            }

            return new SpParameterInfo[0];
        }

        /// <summary>
        /// Unlike the metadata lookups, this returns null at the end of the chain.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery query)
        {
            if (this.inner != null)
            {
                return this.inner.PrepareQuery(query);
            }

            return null;
        }

        /// <summary>
        /// Only select queries are rewritten and post-processed; any other statement is forwarded
        /// as is and its result comes back unwrapped.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int options)
        {
            // The query must hold a SqlParser; the casts below throw for any other ISqlCloneable.
            ISqlCloneable parsed = query.GetQuery();

            // Union selects skip normalization and metadata resolution entirely.
            if (((SqlParser)parsed).GetSelect() is SqlSelectUnionStatement)
            {
                return this.ExecuteUnion(query, parameters, options);
            }

            // Stays the original parser unless the select is normalized below.
            object effective = (SqlParser)parsed;

            if (((SqlParser)parsed).GetSelect() != null)
            {
                effective = this.NormalizeParser((SqlParser)parsed);

                // Parameters are bound into the normalized parser unless the option flag is set;
                // the datetime format comes from configuration, with a fallback pattern.
                if (!CacheOptionFlags.IsOptionAlpha(options))
                {
                    ParameterBinder.a(
                        effective as SqlParser,
                        parameters,
                        AppConfig.ConfigReader.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));
                }

                // The inner node receives the rewritten SQL, with the original command type and
                // query id kept.
                query = new SQLQuery((SqlParser)effective, query.GetCommandType(), query.GetQueryId());
            }

            // Stays null when there is no inner node, and in that case the method returns null.
            object result = null;

            if (this.inner != null)
            {
                result = this.inner.ExecuteQuery(query, parameters, options);
            }

            // The statement comes from the original parser, not the normalized copy, so table and
            // alias lookups match what the caller wrote.
            ISqlCloneable statement = ((SqlParser)parsed).GetStatement();

            ISqlElement table = null;

            if ((SqlStatement)statement != null)
            {
                table = ((SqlStatement)statement).GetTable();
            }

            // When there is no SqlTable (for example, a null statement), an empty-named table
            // stands in, so the later name, catalog and schema calls have an object to work on.
            if (!(table as SqlTable != null))
            {
                table = new SqlTable("");
            }

            if (((SqlParser)parsed).GetSelect() != null && result != null)
            {
                // Maps a key derived from each table name to the result columns that belong to
                // that table.
                var tableColumns = new TypedHashtable<string, ColumnInfoCollection>();

                foreach (object column in ((IResultSet)result).GetMetadata() as ColumnInfo[])
                {
                    // A column with no table alias is assigned to the statement's main table.
                    // Otherwise the alias is looked up in the statement, and the resolved table's
                    // valid name replaces it when one is found.
                    var tableName = (column as ColumnInfo).GetTableAlias();

                    if (StringUtil.IsNullOrEmpty(tableName))
                    {
                        tableName = ((SqlTable)table).GetValidName();
                    }
                    else
                    {
                        var resolvedTable = ((SqlStatement)statement).GetResolvedTable(tableName);

                        if (resolvedTable != null)
                        {
                            tableName = resolvedTable.GetValidName();
                        }
                    }

                    var key = infoModal_rst.GetPathPart<string>(tableName, 924, 939);

                    object columns;

                    // The first time a key appears, its new collection is also registered under
                    // the key for the column's internal table name, if one exists. Both keys then
                    // share one collection object, so every later column added reaches both.
                    if (uiInputBox_rst.HasKey<Hashtable, object>(tableColumns, key, 426, 405))
                    {
                        columns = tableColumns.Get2(key);
                    }
                    else
                    {
                        columns = new ColumnInfoCollection();

                        tableColumns.Put(key, columns as ColumnInfoCollection);

                        var internalName = (column as ColumnInfo).GetExtraInfo("InternalTableName");

                        if (!StringUtil.IsNullOrEmpty(internalName))
                        {
                            var internalKey = infoModal_rst.GetPathPart<string>(internalName, 366, 345);

                            tableColumns.Put(internalKey, columns as ColumnInfoCollection);
                        }
                    }

                    ((ColumnInfoCollection)columns).Add((ColumnInfo)column);
                }

                // When the normalized select uses an asterisk, the wildcards are expanded from the
                // result metadata; the parser is replaced only when the expansion differs from it.
                if (((SqlParser)effective).GetSelect() != null && ((SqlParser)effective).GetSelect().IsAsteriskQuery())
                {
                    var expanded = AsteriskExpander.ExpandWildcards(parsed as SqlParser, (IResultSet)result);

                    if (!MIRORELDataCollection.ValuesEqual<object, object>(expanded, parsed as SqlParser, 514, 637))
                    {
                        parsed = expanded;
                    }
                }

                // Formula columns are resolved against the grouped metadata first; the resolver
                // then visits the statement, using the main table's catalog, schema and name as
                // defaults.
                var formulas = new FormulaRegistry(this.connection);

                formulas.ResolveParser(parsed as SqlParser, tableColumns);

                var resolver = new ColumnMetadataResolver(
                    this.connection,
                    (FormulaLookup)formulas,
                    ((SqlTable)table).GetCatalog(),
                    ((SqlTable)table).GetSchema(),
                    (table as SqlTable).GetValidName(),
                    tableColumns);

                ((SqlParser)parsed).GetStatement().Accept(resolver);

                // Whether the source resolves aliases comes from configuration and defaults to
                // false; the union path always passes true.
                var wrapped = new NumberParser(
                    (IResultSet)result,
                    ((SqlParser)parsed).GetStatement(),
                    this.connection,
                    AppConfig.ConfigReader.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false));

                return (IResultSet)wrapped;
            }

            return result as IResultSet;
        }

        public void TestConnection()
        {
            if (this.inner != null)
            {
                this.inner.TestConnection();
            }
        }

        public void Connect()
        {
            if (this.inner != null)
            {
                this.inner.Connect();
            }
        }

        public void Disconnect()
        {
            if (this.inner != null)
            {
                this.inner.Disconnect();
            }
        }

        /// <summary>
        /// Exposes the inner node so callers can walk down the chain.
        /// </summary>
        public IDataAccess GetNext()
        {
            return this.inner;
        }

        /// <summary>
        /// Works on a clone, so the caller's parser is never changed. The copy is returned only
        /// when the visitor reports a change; otherwise the original instance comes back.
        /// </summary>
        public SqlParser NormalizeParser(SqlParser parser)
        {
            var copy = (SqlParser)parser.Clone();

            // Built outside the try block, so exceptions thrown while collecting columns propagate
            // unwrapped.
            var visitor = new ColumnVisitor(
                copy,
                this.connection.GetFunctionResolver(),
                this.GetDbOption());

            try
            {
                if (visitor.Modify(copy))
                {
                    var builder = new NormalizationOptionBuilder();

                    builder.Config(NormalizationOptions.FixUniqueAlias, true);

                    copy.Normalize(builder.Build());

                    return copy;
                }

                return parser;
            }
            catch (Exception ex)
            {
                // Any failure during modification or normalization is rethrown as a
                // MIRORELException that carries the original message.
                throw new MIRORELException("FuncAliasContext", StringUtil.GetMessage(ex));
            }
        }

        /// <summary>
        /// Runs the union unchanged, then describes its result with a one-table select. Each result
        /// column is turned into a general column carrying its catalog, schema, table alias, name,
        /// alias and metadata.
        /// </summary>
        private IResultSet ExecuteUnion(SQLQuery query, QueryParameterCollection parameters, int options)
        {
            IResultSet result = null;

            var parsed = query.GetQuery();

            if (this.inner != null)
            {
                result = this.inner.ExecuteQuery(query, parameters, options);
            }

            // Without a result there is nothing to describe, so no wrapper is created.
            if (result == null)
            {
                return null;
            }

            var columns = new SqlCollection<SqlColumn>();

            foreach (var info in result.GetMetadata())
            {
                var column = new SqlGeneralColumn(
                    new SqlTable(info.GetCatalogName(), info.GetSchemaName(), info.GetTableAlias()),
                    info.GetColumnName(),
                    info.GetColumnAlias());

                ((SqlColumn)column).SetMetadata(new SqlColumnMeta(info));

                columns.Add((SqlColumn)column);
            }

            var select = new SqlSelectStatement(null);

            (select as SqlStatement).SetColumns(columns);

            // The synthetic select takes its table name and alias from the union's statement
            // table.
            var sourceTable = parsed.GetStatement().GetTable();

            var table = new SqlTable(sourceTable.GetName(), sourceTable.GetAlias());

            ((SqlStatement)select).SetTable(table);

            var wrapped = new NumberParser(
                result,
                select as SqlStatement,
                this.connection,
                true);

            return wrapped as IResultSet;
        }

        /// <summary>
        /// Pairs a query connection with a table.
        /// </summary>
        internal sealed class TableContext
        {
            internal QueryConnection Source;

            internal SqlTable Table;

            internal TableContext()
            {
            }
        }
    }

    public partial class ColumnVisitor : SqlModifier
    {
        /// <summary>
        /// Decides whether aliases and constant columns are left for the source to resolve.
        /// </summary>
        private DbOption options;
        /// <summary>
        /// General and constant columns from the select list; alias references in other clauses are
        /// resolved against these.
        /// </summary>
        private SqlCollection<SqlColumn> plainColumns;
        /// <summary>
        /// Shared with the partial class; it holds the parser being modified and the formula
        /// columns from its select list.
        /// </summary>
        private MelmeTro.pub.api_action_rst.SqlFormulaState state = new MelmeTro.pub.api_action_rst.SqlFormulaState();

        /// <summary>
        /// The resolver is stored in i before columns are collected. The column lists reflect the
        /// select list at construction time, before any rewrite.
        /// </summary>
        public ColumnVisitor(SqlParser parser, IFunctionResolver resolver, DbOption dbOptions)
        {
            this.i = resolver;

            this.options = dbOptions;

            this.state.sqlParser = parser;

            this.CollectColumns();
        }

        /// <summary>
        /// Splits the select list by column kind; any other kind, such as operation columns, lands
        /// in neither list.
        /// </summary>
        private void CollectColumns()
        {
            this.plainColumns = new SqlCollection<SqlColumn>();

            this.state.formulaColumns = new SqlCollection<SqlFormulaColumn>();

            foreach (SqlColumn column in this.state.sqlParser.GetStatement().GetColumns())
            {
                if (column is SqlGeneralColumn)
                {
                    this.plainColumns.Add(column);
                }
                else if (column is SqlFormulaColumn)
                {
                    this.state.formulaColumns.Add((SqlFormulaColumn)column);
                }
                else if (column is SqlConstantColumn)
                {
                    this.plainColumns.Add(column);
                }
            }
        }

        /// <summary>
        /// True when the source cannot resolve aliases itself, so this visitor must.
        /// </summary>
        private bool NeedsAliasResolution()
        {
            return !options.GetSourceResolvesAliases();
        }

        private bool IsServerSideFunction(string tableName, SqlFormulaColumn column)
        {
            return this.i.IsServerSideFunction(tableName, column.GetColumnName());
        }

        /// <summary>
        /// In the select list, a column is resolved against the plain columns only when needed. In
        /// ORDER BY, GROUP BY and HAVING, a general column whose name matches a formula alias
        /// (case-insensitive, first match wins) becomes that formula column. For example, ORDER BY
        /// total with SUM(x) AS total selected becomes ORDER BY SUM(x). Columns in other clauses
        /// are returned unchanged.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column)
        {
            if (this._clause == CLAUSE_TYPE.COLUMNS)
            {
                if (this.NeedsAliasResolution())
                {
                    column = SqlQueryRewriter.ResolveColumn(column, this.plainColumns);
                }
            }
            else if (this._clause == CLAUSE_TYPE.ORDERBY || this._clause == CLAUSE_TYPE.GROUPBY || this._clause == CLAUSE_TYPE.HAVING)
            {
                bool found = false;

                SqlColumn match = null;

                if (column is SqlGeneralColumn)
                {
                    foreach (SqlFormulaColumn formula in this.state.formulaColumns)
                    {
                        // This formula match runs even when the source resolves aliases itself.
                        if (formula.HasAlias() && StringUtil.EqualsIgnoreCase(formula.GetAlias(), column.GetColumnName()))
                        {
                            found = true;

                            match = formula;

                            break;
                        }
                    }
                }

                if (found)
                {
                    column = match;
                }
                else if (this.NeedsAliasResolution())
                {
                    // A reference resolved from the select list may carry that column's alias, so
                    // it is stripped before the column is used outside the select list.
                    column = SqlQueryRewriter.ResolveColumn(column, this.plainColumns);

                    if (column.HasAlias())
                    {
                        column = StripAlias(column);
                    }
                }
            }

            return column;
        }

        /// <summary>
        /// The order spec is rebuilt only when visiting returned a different column object, keeping
        /// the direction and nulls settings.
        /// </summary>
        protected override SqlOrderSpec Visit(SqlOrderSpec spec)
        {
            if (this._clause == CLAUSE_TYPE.ORDERBY)
            {
                if (spec.GetExpr() is SqlColumn)
                {
                    var original = (SqlColumn)spec.GetExpr();

                    var visited = this.Visit((SqlColumn)spec.GetExpr());

                    if ((object)original != (object)visited)
                    {
                        spec = new SqlOrderSpec(visited, spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls());
                    }
                }
            }

            return spec;
        }

        /// <summary>
        /// Returns the original collection instance when nothing changed, so callers can detect a
        /// rewrite by comparing references.
        /// </summary>
        protected override SqlCollection<V> Visit<V>(SqlCollection<V> items)
        {
            var rewritten = new SqlCollection<V>();

            bool changed = false;

            foreach (V item in items)
            {
                if (item is SqlColumn)
                {
                    var visited = this.Visit(item as SqlColumn);

                    if ((object)visited != (object)item)
                    {
                        changed = true;
                    }

                    // The table name is read from the current statement for each column item.
                    var tableName = this._statement.GetTableName();

                    // A formula the resolver does not report as server-side is replaced by the
                    // columns that FlattenReferencedColumns returns for it.
                    if (this._clause == CLAUSE_TYPE.COLUMNS && visited is SqlFormulaColumn)
                    {
                        if (!this.IsServerSideFunction(tableName, (SqlFormulaColumn)visited))
                        {
                            var referenced = SqlQueryRewriter.FlattenReferencedColumns(visited, this.plainColumns, this.i, tableName);

                            foreach (SqlColumn referencedColumn in referenced)
                            {
                                rewritten.Add((V)(object)referencedColumn);
                            }

                            changed = true;
                        }
                        else
                        {
                            rewritten.Add((V)(object)visited);
                        }
                    }
                    else if (this._clause == CLAUSE_TYPE.COLUMNS && visited is SqlOperationColumn)
                    {
                        rewritten.Add((V)(object)visited);
                    }
                    else if (!this.options.GetSourceResolvesConstantColumns() && this._clause == CLAUSE_TYPE.COLUMNS && visited is SqlConstantColumn)
                    {
                        changed = true;
                    }
                    else
                    {
                        rewritten.Add((V)(object)visited);
                    }
                }
                else if (item is SqlOrderSpec)
                {
                    var visitedSpec = this.Visit(item as SqlOrderSpec);

                    if ((object)visitedSpec != (object)item)
                    {
                        // A visited order spec that comes back null is dropped from the list.
                        if (visitedSpec != null)
                        {
                            rewritten.Add((V)(object)visitedSpec);
                        }

                        changed = true;
                    }
                    else
                    {
                        rewritten.Add(item);
                    }
                }
                else
                {
                    rewritten.Add(item);
                }
            }

            if (changed)
            {
                // Keeps the select list from ending up empty. For example, a list made only of
                // constants, with the source unable to resolve them, loses every item and receives
                // the constant 1 aliased COLUMN0.
                if (this._clause == CLAUSE_TYPE.COLUMNS && 0 == rewritten.Size())
                {
                    var placeholder = new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));

                    rewritten.Add((V)(object)placeholder);
                }

                return rewritten;
            }

            return items;
        }

        /// <summary>
        /// Rebuilds general and constant columns without their alias; any other column kind is
        /// returned as is, even when it has an alias.
        /// </summary>
        private static SqlColumn StripAlias(SqlColumn column)
        {
            SqlExpression stripped = column;

            if (column.HasAlias())
            {
                if (column is SqlGeneralColumn)
                {
                    var general = (SqlGeneralColumn)column;

                    stripped = new SqlGeneralColumn(
                        general.GetTable(),
                        general.GetColumnName(),
                        general.GetValueExpr());
                }
                else if (column is SqlConstantColumn)
                {
                    var constant = (SqlConstantColumn)column;

                    stripped = new SqlConstantColumn(constant.GetExpr() as SqlValueExpression);
                }
            }

            return (SqlColumn)stripped;
        }
    }
}
