/*
 * Runs a parsed query through a data access object. That object is either supplied through
 * SetDataAccess or created and connected here in PrepareQuery, then disconnected in ClearState.
 * Statements without a select go straight to the data access. A select is first expanded against
 * the columns of its source tables, which are cached once in tableColumns. It then has its
 * functions resolved, its column names shortened and its schema overridden, each on a clone,
 * before it runs. The result metadata is then matched position by position against the expanded
 * statement to build a new select. In that select, JSON_ formula columns stay as formulas for a
 * formula collector, and the rows come back wrapped in a NonFormulaResultSet.
 */
using System;
using System.Data.CData.MySQL;
using EvdeFen.Sql;

namespace SqlFunctions {
  internal class JsonQueryCommand : StatementBase {

    private ProviderOptions options;
    private IDataAccess ownedDataAccess;
    /// <summary>
    /// Set by SetDataAccess; when non-null it is preferred over ownedDataAccess, and PrepareQuery
    /// does not create an owned one.
    /// </summary>
    private IDataAccess externalDataAccess;
    /// <summary>
    /// Keeps the wildcard-expanded query before the function, name and schema rewrites, so
    /// RebuildStatement sees the column list that lines up with the result metadata.
    /// </summary>
    private SqlParser expandedParser;
    /// <summary>
    /// Null until the first GetTableCache call; keyed by lower-cased table name.
    /// </summary>
    private TypedHashtable<string, ColumnInfoCollection> tableColumns;
    private readonly IFunctionResolver functionResolver = new JsonFunctionResolver();

    public JsonQueryCommand() {
    }
    /// <summary>
    /// Call before PrepareQuery to stop it creating and connecting an owned data access.
    /// </summary>
    public void SetDataAccess(IDataAccess dataAccess) {
      externalDataAccess = dataAccess;
    }

    /// <summary>
    /// Only the data access this command created is disconnected; an external one is left open.
    /// </summary>
    public override void ClearState() {
      if (ownedDataAccess != null) {
        ownedDataAccess.Disconnect();
      }
      ownedDataAccess = null;
      base.ClearState();
    }

    /// <summary>
    /// Builds the cache once and returns the same table afterwards. A table with no catalog or
    /// schema falls back to the cachecatalog and cacheschema connection properties. Tables whose
    /// lookup returns null or no columns are left out. Two sources with the same name in different
    /// schemas share one key, and the later one wins.
    /// </summary>
    protected internal override TypedHashtable<string, ColumnInfoCollection> GetTableCache() {
      if (tableColumns == null) {
        TypedHashtable<string, ColumnInfoCollection> columnsByTable = new TypedHashtable<string, ColumnInfoCollection>();
        SqlCollection<SqlTable> tables = SqlUtilities.GetSourceTables(ParsedQuery.GetStatement());
        foreach (SqlTable table in tables) {
          string catalog = table.GetCatalog();
          string schema = table.GetSchema();
          string name = table.GetName();
          if (catalog == null) {
            catalog = Context.GetConnectionProperty("cachecatalog");
          }
          if (schema == null) {
            schema = Context.GetConnectionProperty("cacheschema");
          }
          // Needs a data access, so PrepareQuery (or SetDataAccess) must have run first.
          ColumnInfo[] columns = GetActiveDataAccess().GetColumns(catalog, schema, name);
          if (columns != null && columns.Length > 0) {
            columnsByTable.Replace(table.GetName().ToLower(), new ColumnInfoCollection(columns));
          }
        }
        tableColumns = columnsByTable;
      }
      return tableColumns;
    }
    protected internal override void OnPrepare() {
      if (ParsedQuery == null) {
        throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[] { "<NULL>" });
      }
      if (ParsedQuery.GetStatement() == null) {
        throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[] { ParsedQuery.GetOriginal() });
      }
    }
    protected internal override void PrepareQuery() {
      options = Context.GetCacheOptions();
      // Creates a data access only when none is present, so repeated prepares reuse the same
      // connection.
      if (externalDataAccess == null && ownedDataAccess == null) {
        ownedDataAccess = Context.CreateCacheDataAccess(true);
        ownedDataAccess.Connect();
      }
    }
    protected internal override IResultSet CreateResultSet() {
      if (ParsedQuery.GetSelect() != null) {
        return ExecuteSelect();
      }
      return ExecuteDirect();
    }
    /// <summary>
    /// After the base wrapping, stores a ResultState holding this result in the connection context.
    /// </summary>
    protected internal override IResultSet WrapResult(IResultSet result) {
      result = base.WrapResult(result);
      ResultState state = new ResultState(Context, GetTable2(), ParsedQuery);
      state.SetResultSet(result);
      Context.SetContext(state);
      return result;
    }

    private IResultSet ExecuteDirect() {
      return GetActiveDataAccess().ExecuteQuery(new SQLQuery(ParsedQuery, CommandType), Parameters, Behavior);
    }
    private IResultSet ExecuteSelect() {
      // Called for its side effect of filling tableColumns; an empty cache means no source table
      // returned columns, and the select is refused.
      GetTableCache();
      if (tableColumns == null || tableColumns.Size() == 0) {
        throw ErrorFactory.Create("ExecutionException", "Unable to get schema.", new object[0]);
      }
      // Turns wildcards such as SELECT * into explicit columns using the cached column lists.
      expandedParser = WildcardExpander.ExpandParserQuery(ParsedQuery, tableColumns, null);
      // Each rewrite below clones before modifying, so expandedParser is never changed by them.
      SqlParser query = ResolveFunctions(expandedParser, functionResolver);
      query = RewriteColumnNames(query, options.ColumnNameMaxSize, options.ColumnNameIncludeVowels);
      query = RewriteSchema(query, Context.GetConnectionProperty("cacheschema"));
      IResultSet result = GetActiveDataAccess().ExecuteQuery(new SQLQuery(query, 1), Parameters, Behavior);
      // The cast assumes the expanded statement is a select, which CreateResultSet checked.
      SqlStatement statement = RebuildStatement((SqlSelectStatement)expandedParser.GetStatement(), result.GetMetadata());
      return new NonFormulaResultSet(result, statement, Context);
    }
    /// <summary>
    /// Rebuilds the select so its i-th column matches metadata[i]. A length mismatch between
    /// metadata and the source columns throws. The first pass maps each column kind to its rebuilt
    /// form. The second pass attaches metadata.
    /// </summary>
    private SqlStatement RebuildStatement(SqlSelectStatement source, ColumnInfo[] metadata) {
      if (metadata != null && source != null && source.GetColumns() != null && metadata.Length != source.GetColumns().Size()) {
        throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", new object[] { ParsedQuery.GetOriginal() });
      }
      SqlSelectStatement statement = new SqlSelectStatement(null);
      statement.SetTables(source.GetTables());
      statement.SetColumns(new SqlCollection<SqlColumn>());
      SqlCollection<SqlColumn> sourceColumns = source.GetColumns();
      SqlCollection<SqlColumn> columns = statement.GetColumns();
      int count = source.GetColumns().Size();
      for (int index = 0; index < count; index++) {
        ColumnInfo info = metadata[index];
        SqlColumn column = sourceColumns.Get(index);
        // Plain columns keep their name and alias, but their table is replaced by the resolved
        // table name, used as both name and alias.
        if (column is SqlGeneralColumn) {
          SqlTable table = column.GetTable();
          SqlTable resolvedTable = table;
          if (table != null) {
            string tableName = source.GetResolvedTableName(table.GetName());
            resolvedTable = new SqlTable(table.GetCatalog(), table.GetSchema(), tableName, tableName);
          }
          column = new SqlGeneralColumn(resolvedTable, column.GetColumnName(), column.GetAlias());
        } else if (column is SqlConstantColumn || column is SqlOperationColumn) {
          column = new SqlGeneralColumn((SqlTable)null, info.GetColumnName(), info.GetColumnAlias());
        } else if (column is SqlSubQueryColumn) {
          column = new SqlGeneralColumn(info.GetColumnAlias());
        } else if (column is SqlFormulaColumn) {
          if (functionResolver.IsServerSideFunction(null, column.GetColumnName())) {
            column = new SqlGeneralColumn((SqlTable)null, info.GetColumnName(), info.GetColumnAlias());
          } else {
            SqlCollection<SqlExpression> parameters = ((SqlFormulaColumn)column).GetParameters();
            if (parameters.Size() > 0) {
              SqlGeneralColumn argument = (SqlGeneralColumn)parameters.Get(0);
              string catalog = null;
              string schema = null;
              string argumentTableName = null;
              SqlTable argumentTable = argument.GetTable();
              if (argumentTable != null) {
                catalog = argumentTable.GetCatalog();
                schema = argumentTable.GetSchema();
                argumentTableName = source.GetResolvedTableName(argumentTable.GetName());
              }
              parameters.Set(0, new SqlGeneralColumn(new SqlTable(catalog, schema, argumentTableName), argument.GetColumnName(), argument.GetAlias()));
            }
          }
        }
        // Appended in source order so the index keeps matching metadata.
        columns.Add(column);
      }
      // The visitor is built lazily on the first formula column. It collects formulas from the
      // whole rebuilt statement and visits that statement once before visiting individual columns.
      ColumnMetadataVisitor visitor = null;
      count = columns.Size();
      for (int index = 0; index < count; index++) {
        ColumnInfo info = metadata[index];
        SqlColumn column = columns.Get(index);
        if (column is SqlFormulaColumn) {
          if (visitor == null) {
            JsonFormulaCollector collector = new JsonFormulaCollector(Context);
            collector.CollectFormulas(statement);
            visitor = new ColumnMetadataVisitor(Context, collector, null, null, null, null);
            visitor.Visit((SqlStatement)statement);
          }
          visitor.Visit(column);
        } else {
          column.SetMetadata(new SqlColumnMeta(new ColumnInfo(info.GetOrdinal(), info.GetId(), info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableAlias(), column.GetColumnName(), column.GetAlias(), info.GetDataType(), info.GetColumnSize(), info.GetPrecision(), info.GetScale(), info.GetDataTypeName(), info.GetIsDbGenerated(), info.GetIsOwnedByDB(), info.GetIsHidden(), info.GetIsNullable(), info.GetIsReadonly(), info.GetIsKey(), info.GetIsAutoIncrement(), info.GetDescription(), info.GetReference(), info.GetExtraInfo())));
        }
      }
      return statement;
    }
    /// <summary>
    /// An external data access always wins over the owned one.
    /// </summary>
    private IDataAccess GetActiveDataAccess() {
      return externalDataAccess == null ? ownedDataAccess : externalDataAccess;
    }

    /// <summary>
    /// Works on a clone. The options tell the modifier that the source resolves functions, aliases
    /// and constant columns itself.
    /// </summary>
    private static SqlParser ResolveFunctions(SqlParser parser, IFunctionResolver resolver) {
      parser = (SqlParser) parser.Clone();
      DbOptionBuilder builder = new DbOptionBuilder();
      builder.Config(DbOptions.SourceResolvesFunctions, (object) true);
      builder.Config(DbOptions.SourceResolvesAliases, (object) true);
      builder.Config(DbOptions.SourceResolvesConstantColumns, (object) true);
      DbOption dbOption = builder.Build();
      FunctionAliasModifier modifier = new FunctionAliasModifier(parser, resolver, dbOption);
      modifier.Modify(parser);
      return parser;
    }
    /// <summary>
    /// Leaves the parser uncloned and unchanged when maxLength is zero or less and vowels are kept,
    /// for example maxLength 0 with includeVowels true.
    /// </summary>
    private static SqlParser RewriteColumnNames(SqlParser parser, int maxLength, bool includeVowels) {
      if (maxLength > 0 || !includeVowels) {
        parser = (SqlParser) parser.Clone();
        ColumnAliasRewriter rewriter = new ColumnAliasRewriter();
        rewriter.SetMaxNameLength(maxLength);
        rewriter.SetRemoveVowels(!includeVowels);
        rewriter.Modify(parser);
      }
      return parser;
    }
    /// <summary>
    /// Skipped for a null or empty schema. Otherwise it overrides the schema on a clone while
    /// leaving the catalog unset.
    /// </summary>
    private static SqlParser RewriteSchema(SqlParser parser, string schema) {
      if (!Utilities.IsNullOrEmpty(schema)) {
        parser = (SqlParser) parser.Clone();
        TableNameRewriter rewriter = new TableNameRewriter();
        rewriter.SetMatchFlags(7);
        rewriter.SetCatalogOverride(null);
        rewriter.SetSchemaOverride(schema);
        rewriter.Modify(parser);
      }
      return parser;
    }

    /// <summary>
    /// Matched case-insensitively by both nested classes.
    /// </summary>
    private static readonly string[] JsonFunctions = new string[] { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM" };

    /// <summary>
    /// Resolves and registers nothing; it only answers which functions run on the server.
    /// </summary>
    internal sealed class JsonFunctionResolver : IFunctionResolver {
      public IFunction ResolveFunction(string name) {
        return null;
      }
      public IFunction GetRegisteredFunction(string name) {
        return null;
      }
      public void Register(IFunction function) {
      }
      /// <summary>
      /// Returns false for any listed name and true for all others, so "json_sum" gives false and
      /// "UPPER" gives true.
      /// </summary>
      public bool IsServerSideFunction(string catalog, string name) {
        foreach (string function in JsonFunctions) {
          if (Utilities.EqualsIgnoreCase(name, function)) {
            return false;
          }
        }
        return true;
      }
    }

    internal sealed class JsonFormulaCollector : FormulaResolverBase {
      private CacheDataConnection connection;
      private TypedHashtable<string, IFormula> formulas;

      public JsonFormulaCollector(CacheDataConnection connection) {
        this.connection = connection;
        formulas = new TypedHashtable<string, IFormula>();
      }
      /// <summary>
      /// Clears earlier results, then stores a FormulaBuilder for each formula column named after a
      /// listed function, keyed by its lower-cased alias. A repeated alias keeps the later column.
      /// </summary>
      public void CollectFormulas(SqlSelectStatement statement) {
        formulas.Clear();
        SqlCollection<SqlColumn> columns = statement.GetColumns();
        int count = columns.Size();
        for (int index = 0; index < count; index++) {
          if (!(columns.Get(index) is SqlFormulaColumn)) {
            continue;
          }
          SqlFormulaColumn formula = (SqlFormulaColumn)columns.Get(index);
          string name = formula.GetColumnName();
          foreach (string function in JsonFunctions) {
            if (Utilities.EqualsIgnoreCase(name, function)) {
              string alias = Utilities.ToLowerInvariant(formula.GetAlias());
              FormulaBuilder builder = FormulaBuilder.Create(connection, statement, formula, statement.GetTableName(), null, null);
              formulas.Replace(alias, builder);
            }
          }
        }
      }
      /// <summary>
      /// Lookup is case-insensitive through the same lower-casing; an unknown alias returns null.
      /// </summary>
      public IFormula FindFormula(string alias) {
        string key = Utilities.ToLowerInvariant(alias);
        if (formulas.ContainsKey(key)) {
          return formulas.Get(key);
        }
        return null;
      }
      /// <summary>
      /// Always null; this collector supplies formulas only, never values.
      /// </summary>
      public SqlValue FindValue(string name) {
        return null;
      }
    }
  }
}
