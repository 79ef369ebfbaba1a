/*
 * A data-access layer that sits over an inner IDataAccess, passing most calls straight down. When
 * there is no inner layer, it returns neutral results: auto-commit on, isolation level zero, empty
 * metadata arrays and null result sets. Its main work is in ExecuteQuery, which rewrites a select
 * so that function aliases are resolved, binds parameters and sends the query down. It then wraps
 * the returned result set. Before wrapping, it groups result metadata per table, expands asterisk
 * queries, runs ColumnResolver and lets ColumnMetadataVisitor annotate the statement.
 * SetConnection must run before queries or GetDbOption, since both use the stored connection.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal class DelegatingDataAccess : IDataAccess, IDataNode {
    protected internal IDataNode parentNode;
    protected internal IDataAccess innerAccess;
    /// <summary>
    /// Set only by SetConnection, which casts to CacheDataConnection; passing a connection of
    /// another type makes that cast throw.
    /// </summary>
    protected internal CacheDataConnection dataConnection;

    public DelegatingDataAccess(IDataAccess access) {
      innerAccess = access;
      if (innerAccess != null) {
        // The inner layer's parent becomes this wrapper, so GetParent called from below reaches
        // it.
        innerAccess.SetParent(this);
      }
    }

    public void SetParent(IDataNode parent) {
      parentNode = parent;
    }

    public IDataNode GetParent() {
      IDataNode r = parentNode;
      return r;
    }

    public void SetConnection(IDataConnection connection) {
      dataConnection = (CacheDataConnection)connection;
      if (innerAccess != null) {
        innerAccess.SetConnection(connection);
      }
    }

    public DbOption GetDbOption() {
      DbOption r = dataConnection.GetDbOption();
      return r;
    }

    public bool GetAutoCommit() {
      bool r;
      if (innerAccess != null) {
        r = innerAccess.GetAutoCommit();
      } else {
        // With no inner layer, auto-commit reads as on and the transaction calls below do nothing.
        r = true;
      }
      return r;
    }

    public void SetAutoCommit(bool autoCommit) {
      if (innerAccess != null) {
        innerAccess.SetAutoCommit(autoCommit);
      }
    }

    public void BeginTransaction() {
      if (innerAccess != null) {
        innerAccess.BeginTransaction();
      }
    }

    public void CommitTransaction() {
      if (innerAccess != null) {
        innerAccess.CommitTransaction();
      }
    }

    public void RollbackTransaction() {
      if (innerAccess != null) {
        innerAccess.RollbackTransaction();
      }
    }

    public int GetIsolationLevel() {
      int r;
      if (innerAccess != null) {
        r = innerAccess.GetIsolationLevel();
      } else {
        r = 0;
      }
      return r;
    }

    public void SetIsolationLevel(int level) {
      if (innerAccess != null) {
        innerAccess.SetIsolationLevel(level);
      }
    }

    public string[] GetCatalogs() {
      string[] r;
      if (innerAccess != null) {
        r = innerAccess.GetCatalogs();
      } else {
        r = new string[0];
      }
      return r;
    }

    public SchemaInfo[] GetSchemas(string catalog) {
      SchemaInfo[] r;
      if (innerAccess != null) {
        r = innerAccess.GetSchemas(catalog);
      } else {
        r = new SchemaInfo[0];
      }
      return r;
    }

    public TableInfo[] GetTables(string catalog, string schema, string table) {
      TableInfo[] r;
      if (innerAccess != null) {
        r = innerAccess.GetTables(catalog, schema, table);
      } else {
        r = new TableInfo[0];
      }
      return r;
    }

    public TableInfo[] GetViews(string catalog, string schema, string view) {
      TableInfo[] r;
      if (innerAccess != null) {
        r = innerAccess.GetViews(catalog, schema, view);
      } else {
        r = new TableInfo[0];
      }
      return r;
    }

    public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
      ColumnInfo[] r;
      if (innerAccess != null) {
        r = innerAccess.GetColumns(catalog, schema, table);
      } else {
        r = new ColumnInfo[0];
      }
      return r;
    }

    public IndexInfo[] GetIndexes(string catalog, string schema, string table) {
      IndexInfo[] r;
      if (innerAccess != null) {
        r = innerAccess.GetIndexes(catalog, schema, table);
      } else {
        r = new IndexInfo[0];
      }
      return r;
    }

    public SpInfo[] GetProcedures(string catalog, string schema, string procedure) {
      SpInfo[] r;
      if (innerAccess != null) {
        r = innerAccess.GetProcedures(catalog, schema, procedure);
      } else {
        r = new SpInfo[0];
      }
      return r;
    }

    public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
      SpParameterInfo[] r;
      if (innerAccess != null) {
        r = innerAccess.GetProcedureParameters(catalog, schema, procedure);
      } else {
        r = new SpParameterInfo[0];
      }
      return r;
    }

    public IResultSet PrepareQuery(SQLQuery sqlQuery) {
      IResultSet r;
      if (innerAccess != null) {
        r = innerAccess.PrepareQuery(sqlQuery);
      } else {
        r = null;
      }
      return r;
    }

    public IResultSet ExecuteQuery(SQLQuery sqlQuery, QueryParameterCollection parameters, int flags) {
      SqlParser query = sqlQuery.GetQuery();
      IResultSet r;
      // Unions skip alias rewriting and parameter binding here and are wrapped using only the
      // metadata of the returned columns.
      if (query.GetSelect() is SqlSelectUnionStatement) {
        r = ExecuteUnionQuery(sqlQuery, parameters, flags);
      } else {
        SqlParser sqlParser = query;
        if (query.GetSelect() != null) {
          // The rewritten clone is what gets bound and sent down, while query keeps the original
          // parse for the metadata and resolver steps below.
          sqlParser = ResolveFunctionAliases(query);
          // Parameters are bound into the rewritten parser unless CacheFlags.HasBitTwo reports the
          // flag; the inner layer still receives the parameter collection either way.
          if (!CacheFlags.HasBitTwo(flags)) {
            SchemaHelper.BindParameters(sqlParser, parameters, MySqlDbOptions.optionBuilder.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));
          }
          // The new SQLQuery keeps the command type and query id but carries the rewritten parser.
          sqlQuery = new SQLQuery(sqlParser, sqlQuery.GetCommandType(), sqlQuery.GetQueryId());
        }
        IResultSet resultSet = null;
        if (innerAccess != null) {
          resultSet = innerAccess.ExecuteQuery(sqlQuery, parameters, flags);
        }
        SqlStatement statement = query.GetStatement();
        SqlTable sqlTable = null;
        if (statement != null) {
          sqlTable = statement.GetTable();
        }
        if (sqlTable == null) {
          // A table with an empty name is used when the statement has none, so the later calls on
          // sqlTable need no null checks.
          sqlTable = new SqlTable("");
        }
        if (query.GetSelect() != null && resultSet != null) {
          // Groups result columns by lower-cased table name, the same key form ColumnResolver uses
          // for its column cache.
          TypedHashtable<string, ColumnInfoCollection> dictionary = new TypedHashtable<string, ColumnInfoCollection>();
          // Reached only with a result set from the inner layer; otherwise the null result set is
          // returned as is.
          ColumnInfo[] metadata = resultSet.GetMetadata();
          for (int i = 0; i < metadata.Length; i++) {
            ColumnInfo columnInfo = metadata[i];
            string tableAlias = columnInfo.GetTableAlias();
            if (Utilities.IsNullOrEmpty(tableAlias)) {
              // Columns without a table alias are filed under the statement's main table. Aliased
              // columns are filed under the real table name when the statement resolves the alias,
              // and otherwise under the alias itself.
              tableAlias = sqlTable.GetValidName();
            } else {
              SqlTable resolvedTable = statement.GetResolvedTable(tableAlias);
              if (resolvedTable != null) {
                tableAlias = resolvedTable.GetValidName();
              }
            }
            string key = tableAlias.ToLower();
            ColumnInfoCollection columns;
            if (!dictionary.ContainsKey(key)) {
              columns = new ColumnInfoCollection();
              dictionary.Replace(key, columns);
              // When a table key is first seen, its collection is also registered under the
              // column's InternalTableName extra info, if any. Both keys then share one collection
              // object, so later columns added under either key show up under both.
              string extraInfo = columnInfo.GetExtraInfo("InternalTableName");
              if (!Utilities.IsNullOrEmpty(extraInfo)) {
                string internalKey = extraInfo.ToLower();
                dictionary.Replace(internalKey, columns);
              }
            } else {
              columns = dictionary.Get(key);
            }
            columns.Add(columnInfo);
          }
          // The asterisk check looks at the rewritten parser, but the expansion is applied to the
          // original query using the actual result columns. query is replaced only when the
          // expanded parser does not equal it.
          if (sqlParser.GetSelect() != null && sqlParser.GetSelect().IsAsteriskQuery()) {
            SqlParser expandedParser = WildcardExpander.ExpandWildcardColumns(query, resultSet);
            if (!expandedParser.Equals(query)) {
              query = expandedParser;
            }
          }
          // Resolve runs before the visitor is built, so the resolver's formula and value tables
          // are already filled when the visitor receives it.
          ColumnResolver resolver = new ColumnResolver(dataConnection);
          resolver.Resolve(query, dictionary);
          ColumnMetadataVisitor visitor = new ColumnMetadataVisitor(dataConnection, resolver, sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetValidName(), dictionary);
          query.GetStatement().Accept(visitor);
          // How the wrapper treats aliases follows the SourceResolvesAliases option, which
          // defaults to false.
          r = new WrapperResultSet(resultSet, query.GetStatement(), dataConnection, MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.SourceResolvesAliases, false));
        } else {
          // Statements without a select, and selects that got no result set, are returned
          // unwrapped.
          r = resultSet;
        }
      }
      return r;
    }

    public void TestConnection() {
      if (innerAccess != null) {
        innerAccess.TestConnection();
      }
    }

    public void Connect() {
      if (innerAccess != null) {
        innerAccess.Connect();
      }
    }

    public void Disconnect() {
      if (innerAccess != null) {
        innerAccess.Disconnect();
      }
    }

    public IDataAccess GetNext() {
      IDataAccess r = innerAccess;
      return r;
    }

    public SqlParser ResolveFunctionAliases(SqlParser parser) {
      // Works on a clone so the caller's parser is left untouched. The clone is returned only when
      // the modifier reports a change, after being normalized with the FixUniqueAlias option;
      // otherwise the original parser is returned.
      SqlParser result = (SqlParser)parser.Clone();
      FunctionAliasModifier modifier = new FunctionAliasModifier(result, dataConnection.GetFunctionResolver(), GetDbOption());
      try {
        if (modifier.Modify(result)) {
          NormalizationOptionBuilder normalizationOptionBuilder = new NormalizationOptionBuilder();
          normalizationOptionBuilder.Config(NormalizationOptions.FixUniqueAlias, true);
          result.Normalize(normalizationOptionBuilder.Build());
          return result;
        }
        return parser;
      } catch (Exception ex) {
        // Any failure while rewriting or normalizing is rethrown as a NamedException tagged
        // FuncAliasContext, carrying only the original message.
        throw new NamedException("FuncAliasContext", Utilities.GetMessage(ex));
      }
    }

    private IResultSet ExecuteUnionQuery(SQLQuery sqlQuery, QueryParameterCollection parameters, int flags) {
      IResultSet resultSet = null;
      SqlParser query = sqlQuery.GetQuery();
      if (innerAccess != null) {
        resultSet = innerAccess.ExecuteQuery(sqlQuery, parameters, flags);
      }
      if (resultSet == null) {
        return null;
      }
      SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
      ColumnInfo[] metadata = resultSet.GetMetadata();
      for (int i = 0; i < metadata.Length; i++) {
        ColumnInfo columnInfo = metadata[i];
        // Each result column becomes a plain column holding its catalog, schema, table alias, name
        // and alias, with the full ColumnInfo attached as metadata.
        SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(new SqlTable(columnInfo.GetCatalogName(), columnInfo.GetSchemaName(), columnInfo.GetTableAlias()), columnInfo.GetColumnName(), columnInfo.GetColumnAlias());
        sqlGeneralColumn.SetMetadata(new SqlColumnMeta(columnInfo));
        sqlCollection.Add(sqlGeneralColumn);
      }
      SqlStatement sqlStatement = new SqlSelectStatement(null);
      sqlStatement.SetColumns(sqlCollection);
      SqlTable table = query.GetStatement().GetTable();
      // Only the name and alias of the statement's table are kept; catalog and schema are not
      // copied.
      SqlTable resultTable = new SqlTable(table.GetName(), table.GetAlias());
      sqlStatement.SetTable(resultTable);
      // The last argument is fixed at true here, whereas the non-union path reads it from the
      // SourceResolvesAliases option.
      return new WrapperResultSet(resultSet, sqlStatement, dataConnection, true);
    }
  }
}
