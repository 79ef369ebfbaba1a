/*
 * Derives result-column metadata for a parsed SQL query by walking it as a query visitor. A
 * statement visit records the current statement. Each later column visit maps the column's table
 * qualifier to a key in a map of column collections keyed by lowercase table name. It then picks a
 * resolver by column kind (plain, formula, constant, operation or subquery) and ends with shared
 * post-processing of original names, formulas and constants. Visit(SqlStatement) must run before
 * any Visit(SqlColumn), because column handling reads currentStatement. Two static helpers build
 * SELECT parsers from a binding or from a column collection.
 */
namespace SqlFunctions {
  class ColumnMetadataVisitor : EvdeFen.Sql.ISqlQueryVisitor {
    /// <summary>
    /// Set by Visit(SqlStatement). Every column visit reads it for positions, table resolution and
    /// join checks, and a subquery visit swaps it for the duration of the nested walk.
    /// </summary>
    private EvdeFen.Sql.SqlStatement currentStatement;

    private CacheDataConnection connection;
    private FormulaResolverBase formulaResolver;
    /// <summary>
    /// Consulted in setColumnMetaInfo with the lowercase alias; a hit replaces the column's
    /// original name.
    /// </summary>
    private TypedHashtable<string, string> originalNamesByAlias = new TypedHashtable<string, string>();
    private string catalog;
    private string schema;
    /// <summary>
    /// Used when a column has no table qualifier, so unqualified columns look up this entry of
    /// columnsByTable.
    /// </summary>
    private string defaultTableName;
    /// <summary>
    /// Lookups apply ToLower to the key, so entries must be stored under lowercase table names to
    /// be found.
    /// </summary>
    private TypedHashtable<string, ColumnInfoCollection> columnsByTable;

    /// <summary>
    /// Keeps the caller's map object rather than a copy, and the resolvers call Remove on the
    /// collections inside it.
    /// </summary>
    public ColumnMetadataVisitor(CacheDataConnection client, FormulaResolverBase formulaEvaluator, string catalog, string schema, string tableName, TypedHashtable<string, ColumnInfoCollection> ColumnsByTableNameMap) {
      this.connection = client;
      this.formulaResolver = formulaEvaluator;
      this.catalog = catalog;
      this.schema = schema;
      this.defaultTableName = tableName;
      this.columnsByTable = ColumnsByTableNameMap;
    }

    /// <summary>
    /// Builds a one-entry map from a single collection, keyed by the table named by its first
    /// column.
    /// </summary>
    public ColumnMetadataVisitor(CacheDataConnection client, FormulaResolverBase formulaEvaluator, ColumnInfoCollection columns) {
      this.connection = client;
      this.formulaResolver = formulaEvaluator;
      this.catalog = null;
      this.schema = null;
      // Fallback key used when the collection is empty, when the first table name is empty, or
      // when reading that name raises NamedException.
      this.defaultTableName = "dummy";

      string column;
      if (columns.Count() > 0) {
        try {
          column = columns.GetTableNameAt(0);
          if (!Utilities.IsNullOrEmpty(column)) {
            this.defaultTableName = column;
          }
        } catch (NamedException) {
        }
      }
      this.columnsByTable = new TypedHashtable<string, ColumnInfoCollection>();
      // Stored lowercase to match the ToLower lookups in Visit and
      // resolveJoinedGeneralSqlColumnMetaData. Unqualified columns reach this entry through
      // defaultTableName.
      this.columnsByTable.Replace(this.defaultTableName.ToLower(), columns);
    }

    /*
     * Builds a simple query ("SELECT [columnName] FROM [tableName]")
     *
     * @return Select Query
     */
    public static EvdeFen.Sql.SqlParser CreateColumnSelectParser(Binding schema, EvdeFen.Sql.SqlTable table) {
      // A null binding raises the schema error. Otherwise each name from GetNames becomes a
      // bracketed projection column, comma-separated, and the table's full name is added with
      // bracket delimiters before the text is parsed.
      if (schema != null) {
        TextBuilder sb = new TextBuilder();
        foreach (string columnName in schema.GetNames()) {
          if (sb.W() > 0) {
            sb.TO(", ");
          }
          sb.TO("[").TO(columnName).TO("]");
        }
        string sql = "SELECT " + sb.ToString() + " FROM " + table.GetFullName('[', ']');
        return EvdeFen.Sql.SqlParser.Parse(sql);
      } else {
        throw ErrorFactory.W("MetadataSchemaMgr", "Unable to get schema.");
      }
    }

    /*
     * Creates query with the columns of the specified table.
     *
     * @param columns
     * @param tableName
     * @param keyColumnsOnly - keeps only the key columns
     *
     * @return Created query
     */
    public static EvdeFen.Sql.SqlParser ParseTableColumns(ColumnInfoCollection columns, string tableName, bool keyColumnsOnly) {
      // Same as BuildTableParser with no statement, so no column is ever table-qualified.
      return BuildTableParser(columns, tableName, keyColumnsOnly, null);
    }

    /*
     * Creates query with the columns of the specified table.
     *
     * @param columns
     * @param tableName
     * @param keyColumnsOnly - keeps only the key columns
     * @param sqlStatement
     *
     * @return Created query
     */
    public static EvdeFen.Sql.SqlParser BuildTableParser(ColumnInfoCollection columns, string tableName, bool keyColumnsOnly, EvdeFen.Sql.SqlStatement sqlStatement) {
      // An empty collection raises the schema error instead of producing a SELECT with no columns.
      if (!columns.IsEmpty()) {
        EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> projectionColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
        for (int i = 0; i < columns.Count(); i++) {
          // With keyColumnsOnly set, each column that IsKeyAt rejects is skipped. If no column is
          // a key, the projection is empty but the statement is still built.
          if (keyColumnsOnly && !columns.IsKeyAt(i)) {
            continue;
          }

          // Fix for "qualified column(table.column) name" scenario
          EvdeFen.Sql.SqlTable sqlColumnTable = null;
          // Qualification happens only when a statement is given and the column's table name
          // resolves in it. The new SqlTable is named after the resolved table's alias, so the
          // projection reads alias.column.
          if (sqlStatement != null && !Utilities.IsNullOrEmpty(columns.GetTableNameAt(i))) {
            var tempSqlColumnTable = sqlStatement.GetResolvedTable(columns.GetTableNameAt(i));
            if (tempSqlColumnTable != null) {
              sqlColumnTable = new EvdeFen.Sql.SqlTable(tempSqlColumnTable.GetAlias());
            }
          }

          string originalColumnName = columns.GetColumnNameAt(i);
          string formattedName = columns.GetColumnAliasAt(i);
          EvdeFen.Sql.SqlGeneralColumn sqlColumn;
          // Equals is case-sensitive, so a column "id" with alias "Id" still gets an explicit
          // alias. Identical names get no alias.
          if (originalColumnName.Equals(formattedName)) {
            sqlColumn = new EvdeFen.Sql.SqlGeneralColumn(sqlColumnTable, originalColumnName);
          } else {
            sqlColumn = new EvdeFen.Sql.SqlGeneralColumn(sqlColumnTable, originalColumnName, formattedName);
          }
          projectionColumns.Add(sqlColumn);
        }
        // The SELECT is built directly as a statement object. Only the projection columns and the
        // FROM table are set.
        EvdeFen.Sql.SqlSelectStatement sqlStatement_ = new EvdeFen.Sql.SqlSelectStatement(projectionColumns,
            null, // Condition
            null, // Having
            null, // Order By
            null, // Group By
            false, // Distinct
            new EvdeFen.Sql.SqlTable(tableName),
            null, // Joins
            false, // Parameterized
            null, // Limit
            null, // Offset
            false, // Stored CallableStatement
            null); // Dialect
        EvdeFen.Sql.SqlParser parser = new EvdeFen.Sql.SqlParser(sqlStatement_);
        return parser;
      } else {
        throw ErrorFactory.W("MetadataSchemaMgr", "Unable to get schema.");
      }
    }

    public void Visit(EvdeFen.Sql.SqlTable table) {
    }

    public void Visit(EvdeFen.Sql.SqlStatement statement) {
      this.currentStatement = statement;
    }

    public void Visit(EvdeFen.Sql.SqlColumn column) {
      string alias = column.GetTable() != null ? column.GetTable().GetAlias() : null;
      if (Utilities.IsNullOrEmpty(alias)) {
        alias = defaultTableName;
      }

      // Ordinal of the column in the current statement's column list. It is passed to the
      // resolvers that record a position.
      int position = currentStatement.GetColumns().IndexOf(column);

      // Get columns for the table in current scope/request
      ColumnInfoCollection colNamesOfCurrTable = null;
      // When there is no qualifier and defaultTableName is null or empty, no table list is looked
      // up and colNamesOfCurrTable stays null.
      if (!Utilities.IsNullOrEmpty(alias)) {
        // A qualifier that the statement can resolve is replaced by that table's valid name before
        // lowercasing. This lets a qualifier and a table name reach the same map key.
        EvdeFen.Sql.SqlTable resolvedTable = currentStatement.GetResolvedTable(alias);
        if (resolvedTable != null) {
          alias = resolvedTable.GetValidName();
        }

        string normalizedAlias = alias.ToLower();
        if (columnsByTable != null && columnsByTable.ContainsKey(normalizedAlias)) {
          colNamesOfCurrTable = columnsByTable.Get(normalizedAlias);
        }
      }

      if (column is EvdeFen.Sql.SqlGeneralColumn) {
        // Plain columns need their table's column list. The other kinds can continue with a null
        // list.
        if (colNamesOfCurrTable == null) {
          throw ErrorFactory.W("MetadataSchemaMgr", "Unable to retrieve columns for table [{0}].", alias);
        }

        // Only a SELECT whose join list is null or empty uses the single-table resolver. Every
        // other statement, including non-SELECT ones, goes through the join-aware resolver with
        // the whole map.
        if (currentStatement is EvdeFen.Sql.SqlSelectStatement && (((EvdeFen.Sql.SqlSelectStatement)currentStatement).GetJoins() == null || ((EvdeFen.Sql.SqlSelectStatement)currentStatement).GetJoins().Size() < 1)) {
          resolveGeneralSqlColumnMetaData(position, column, colNamesOfCurrTable);
        } else {
          resolveJoinedGeneralSqlColumnMetaData(position, column, columnsByTable);
        }
      } else if (column is EvdeFen.Sql.SqlFormulaColumn) {
        resolveSqlFormulaColumnMetaData(position, column, colNamesOfCurrTable);
      } else if (column is EvdeFen.Sql.SqlConstantColumn) {
        resolveSqlConstantColumnMetaData(position, column);
      } else if (column is EvdeFen.Sql.SqlOperationColumn) {
        resolveSqlOpertionColumnMetaData(position, column);
      } else if (column is EvdeFen.Sql.SqlSubQueryColumn) {
        // The nested query is walked with this same visitor; currentStatement is set back to the
        // outer statement once the walk returns.
        EvdeFen.Sql.SqlSubQueryExpression exp = (EvdeFen.Sql.SqlSubQueryExpression)((EvdeFen.Sql.SqlSubQueryColumn)column).GetExpr();
        if (exp != null) {
          EvdeFen.Sql.SqlStatement outerStatement = this.currentStatement;
          try {
            exp.GetQuery().Accept(this);
          } catch (System.Exception exception) {
            // Any failure in the nested walk is rethrown as NamedException, and the finally block
            // still restores the outer statement.
            throw new NamedException("", ErrorFormatter.k(exception));
          } finally {
            this.currentStatement = outerStatement;
          }
        }
        // A subquery column gets generic metadata (type code -99, size 2000), whatever the nested
        // walk produced.
        column.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.ColumnInfo(column.GetColumnName(), column.GetAlias(), -99, 2000)));
      }

      // Metadata is still null here when a resolver found nothing. Examples are a formula or
      // constant column that formulaResolver does not know, or any such column when
      // formulaResolver is null.
      if (column.GetMetadata() == null) {
        throw ErrorFactory.W("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", column.GetColumnName(), alias);
      }

      // Runs for every column kind, once metadata exists.
      this.setColumnMetaInfo(column, colNamesOfCurrTable);
    }

    public void Visit(EvdeFen.Sql.SqlConditionNode node) {
    }

    /// <summary>
    /// Sets OriginalName, Formula and the evaluation flags in a fixed order, and each later step
    /// can overwrite the original name: base column name, then originalNamesByAlias, then the
    /// internal column name, then the formula alias, then the alias when SourceResolvesAliases is
    /// on.
    /// </summary>
    private void setColumnMetaInfo(EvdeFen.Sql.SqlColumn sqlColumn, ColumnInfoCollection colNamesOfCurrTable) {
      EvdeFen.Sql.SqlColumnMeta sqlColumnMetaInfo = sqlColumn.GetMetadata();

      // Set the original name
      sqlColumnMetaInfo.OriginalName = sqlColumnMetaInfo.GetInfo().GetColumnName();

      string alias = sqlColumn.GetAlias();
      if (Utilities.IsNullOrEmpty(sqlColumnMetaInfo.OriginalName)) {
        sqlColumnMetaInfo.OriginalName = "";
      }
      if (Utilities.IsNullOrEmpty(alias)) {
        alias = "";
      }
      // From here on the alias is lowercase. It is the key for originalNamesByAlias, FindFormula
      // and FindValue, and it is the value written into OriginalName.
      alias = alias.ToLower();
      if (originalNamesByAlias.Size() > 0 && originalNamesByAlias.ContainsKey(alias)) {
        sqlColumnMetaInfo.OriginalName = originalNamesByAlias.Get(alias);
      }

      string tableName = sqlColumnMetaInfo.GetInfo().GetTableName();
      if (Utilities.IsNullOrEmpty(tableName)) {
        // Metadata without a table name falls back to the current statement's table.
        tableName = currentStatement.GetTableName();
      }
      // The internal-name lookup needs a connection, the table's column list, a table name and the
      // UseInternalName option.
      if (connection != null && colNamesOfCurrTable != null && !Utilities.IsNullOrEmpty(tableName) && MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.UseInternalName)) {
        // Tables whose lowercase name starts with "sys_" keep their original names.
        if (!tableName.ToLower().StartsWith("sys_")) {
          // Original column name
          if (colNamesOfCurrTable.Contains(sqlColumnMetaInfo.OriginalName)) {
            string originalName = colNamesOfCurrTable.GetColumnName2(sqlColumnMetaInfo.OriginalName, "internalcolumnname");
            // An empty internal name leaves the current original name in place.
            if (!Utilities.IsNullOrEmpty(originalName)) {
              sqlColumnMetaInfo.OriginalName = originalName;
            }
          }
        }
      }

      // Formulas
      if (this.formulaResolver != null) {
        sqlColumnMetaInfo.Formula = this.formulaResolver.FindFormula(alias);
        // If its not a User-Defined formula, it must be a formula that will be evaluated
        if (sqlColumnMetaInfo.Formula != null) {
          // A found formula is evaluated locally unless its function reports IsEvaluatedOnServer.
          // With no formula, nothing is evaluated.
          sqlColumnMetaInfo.EvaluateFormula = true;
          var function = sqlColumnMetaInfo.Formula.GetFunction();
          if (function != null && function.IsEvaluatedOnServer()) {
            sqlColumnMetaInfo.EvaluateFormula = false;
          }
        } else {
          sqlColumnMetaInfo.EvaluateFormula = false;
        }

        // Constants
        sqlColumnMetaInfo.SqlConstant = this.formulaResolver.FindValue(alias);
        if (sqlColumnMetaInfo.SqlConstant != null) {
          sqlColumnMetaInfo.EvaluateConstant = true;
        } else {
          sqlColumnMetaInfo.EvaluateConstant = false;
        }

        if (sqlColumnMetaInfo.Formula != null) {
          // A formula column's original name becomes its lowercase alias, overriding the
          // internal-name result.
          sqlColumnMetaInfo.OriginalName = alias;
        }
      }

      // SourceResolvesAliases defaults to false here. When it is on and the table is not a system
      // table, any aliased column's original name becomes the lowercase alias.
      if (MySqlDbOptions.optionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SourceResolvesAliases, false)
          && currentStatement != null
          && !SqlMetadataHelper.IsSystemTable(currentStatement.GetTableName())) {
        if (sqlColumn.HasAlias()) {
          sqlColumnMetaInfo.OriginalName = alias;
        }
      }
    }

    /// <summary>
    /// Fills metadata for a plain column in a join-free SELECT from its table's column list.
    /// </summary>
    private void resolveGeneralSqlColumnMetaData(int position, EvdeFen.Sql.SqlColumn sqlColumn, ColumnInfoCollection columns) {
      string columnName = sqlColumn.GetColumnName();
      string tableName = null;
      EvdeFen.Sql.SqlTable sqlTable = sqlColumn.GetTable();
      if (sqlTable != null) {
        tableName = sqlTable.GetAlias();
      }

      // A column missing from the list still gets bare name-and-alias metadata, so Visit does not
      // report it as unrecognized.
      if (columns == null || !columns.Contains(columnName)) {
        sqlColumn.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.ColumnInfo(columnName,
                sqlColumn.GetAlias())));
        return;
      }

      // The match is fetched through Remove on the collection object held in columnsByTable, not
      // through a read-only lookup.
      EvdeFen.Sql.ColumnInfo columnInfo = columns.Remove(columnName);
      // The new info carries the select position, the source table name, the qualifier alias (null
      // when unqualified), the source column name and the select alias, layered on the source
      // entry.
      sqlColumn.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(
          new EvdeFen.Sql.ColumnInfo(position, columnInfo.GetTableName(), tableName,
              columnInfo.GetColumnName(), sqlColumn.GetAlias(), columnInfo)));
    }

    /// <summary>
    /// Repeats Visit's qualifier resolution and looks the column up in its own table's collection.
    /// If the key is absent, no metadata is set.
    /// </summary>
    private void resolveJoinedGeneralSqlColumnMetaData(int position, EvdeFen.Sql.SqlColumn sqlColumn, TypedHashtable<string, ColumnInfoCollection> allColumnInfo) {
      string alias = sqlColumn.GetTable() != null ? sqlColumn.GetTable().GetAlias() : null;
      if (Utilities.IsNullOrEmpty(alias)) {
        alias = defaultTableName;
      }
      EvdeFen.Sql.SqlTable resolvedTable = this.currentStatement.GetResolvedTable(alias);
      if (resolvedTable != null) {
        alias = resolvedTable.GetValidName();
      }

      // A column with no table qualifier falls back to the default table name, as in Visit.
      string normalizedAlias = alias.ToLower();

      string tableName = null;
      EvdeFen.Sql.SqlTable sqlTable = sqlColumn.GetTable();
      if (sqlTable != null) {
        tableName = sqlTable.GetAlias();
      }

      if (allColumnInfo.ContainsKey(normalizedAlias)) {
        ColumnInfoCollection columns = allColumnInfo.Get(normalizedAlias);
        string columnName = sqlColumn.GetColumnName();
        if (columns != null && columns.Contains(columnName)) {
          EvdeFen.Sql.ColumnInfo columnInfo = columns.Remove(columnName);
          EvdeFen.Sql.ColumnInfo metaInfo;
          // For statements where IsJoinQuery is true, the copy keeps the source ordinal instead of
          // the select position, copies every source attribute and sets one flag to a literal
          // true. Otherwise it matches the single-table path.
          if (currentStatement != null && currentStatement.IsJoinQuery()) {
            metaInfo = new EvdeFen.Sql.ColumnInfo(columnInfo.GetOrdinal(), columnInfo.GetId(), columnInfo.GetCatalogName(),
                columnInfo.GetSchemaName(), columnInfo.GetTableName(), tableName,
                columnInfo.GetColumnName(), sqlColumn.GetAlias(), columnInfo.GetDataType(),
                columnInfo.GetColumnSize(), columnInfo.GetPrecision(), columnInfo.GetScale(),
                columnInfo.GetDataTypeName(), columnInfo.GetIsDbGenerated(),
                columnInfo.GetIsOwnedByDB(), columnInfo.GetIsHidden(), true,
                columnInfo.GetIsReadonly(), columnInfo.GetIsKey(), columnInfo.GetIsAutoIncrement(),
                columnInfo.GetDescription(), columnInfo.GetReference(),
                columnInfo.GetExtraInfo());
          } else {
            metaInfo = new EvdeFen.Sql.ColumnInfo(position, columnInfo.GetTableName(), tableName,
                columnInfo.GetColumnName(), sqlColumn.GetAlias(), columnInfo);
          }
          sqlColumn.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(metaInfo));
        } else {
          // A name absent from its table's collection still gets bare name-and-alias metadata.
          sqlColumn.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.ColumnInfo(columnName,
                  sqlColumn.GetAlias())));
        }
      }
    }

    /// <summary>
    /// Builds read-only metadata for a formula column from the formula registered under its alias.
    /// With no resolver or no formula, nothing is set and Visit reports the column as unrecognized.
    /// </summary>
    private void resolveSqlFormulaColumnMetaData(int position, EvdeFen.Sql.SqlColumn sqlColumn, ColumnInfoCollection columns) {
      EvdeFen.Sql.IFormula formula = (null == this.formulaResolver) ? null : this.formulaResolver.FindFormula(sqlColumn.GetAlias());

      // Resolve the formula column (can be a native formula)
      if (formula != null) {
        EvdeFen.Sql.IFunction function = formula.GetFunction();

        /*
         * Initializing columnSize and the source column metadata
         */
        string columnSize = this.GetDefaultColumnSize().ToString();
        EvdeFen.Sql.ColumnInfo metaInfo = null;
        ExtraInfoMap exInfo = new ExtraInfoMap();
        // A table column named like the alias supplies the size and, when set, its
        // InternalTableName extra info.
        if (columns != null && columns.ContainsColumn(null, sqlColumn.GetAlias())) {
          metaInfo = columns.FindColumn(null, sqlColumn.GetAlias());
          columnSize = metaInfo.GetColumnSize().ToString();
          string it = metaInfo.GetExtraInfo("InternalTableName");
          if (!Utilities.IsNullOrEmpty(it)) {
            exInfo.a("InternalTableName", it);
          }
        }
        // Default length
        string targetLength = 6.ToString();

        /*
         * Initializing resolveAsReal
         */
        bool resolveAsReal_ = false;

        int type = function.GetReturnDataType();

        // For CastFunction2, the type, size and scale come from literal arguments 1 to 3: a
        // string, then two ints that default to -1. Slot 0 stays null, and a -1 precision or scale
        // keeps the defaults.
        if (function is CastFunction2) {
          EvdeFen.Sql.SqlFormulaColumn decodeCol = (EvdeFen.Sql.SqlFormulaColumn)sqlColumn;
          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> decodeParams = decodeCol.GetParameters();
          object[] decodeFormulaParams = new object[decodeParams.Size()];
          try {
            if (decodeParams.Size() >= 2)
              decodeFormulaParams[1] = decodeParams.Get(1).Evaluate().GetValueAsString(null);
            if (decodeParams.Size() >= 3)
              decodeFormulaParams[2] = decodeParams.Get(2).Evaluate().GetValueAsInt(-1);
            if (decodeParams.Size() >= 4)
              decodeFormulaParams[3] = decodeParams.Get(3).Evaluate().GetValueAsInt(-1);
            type = CastFunction2.GetDataTypeCode(decodeFormulaParams);

            int size = CastFunction2.GetPrecision(decodeFormulaParams);
            if (size > -1) {
              columnSize = size.ToString();
            }

            int targetIntLength = CastFunction2.GetScale(decodeFormulaParams);
            if (targetIntLength > -1) {
              targetLength = targetIntLength.ToString();
            }
          } catch (System.Exception e) {
            throw new NamedException("", ErrorFormatter.k(e));
          }

          // When the cast's first argument is a plain column of this table, resolveAsReal_ takes
          // that column's IsKeyOf result.
          EvdeFen.Sql.SqlExpression decodeCondition = formula.GetColumn().GetParameters().Get(0);
          if (decodeCondition is EvdeFen.Sql.SqlColumn) {
            EvdeFen.Sql.SqlColumn customColumn = (EvdeFen.Sql.SqlColumn)decodeCondition;
            if (columns != null && columns.Contains(customColumn.GetColumnName())) {
              resolveAsReal_ = columns.IsKeyOf(customColumn.GetColumnName());
            }
          }
        } else if (function is ExprFunction) {
          // A three-argument call whose first argument is a literal operator string, or a call
          // whose first argument is an operation, gets type code 16 for CONCAT and 8 for anything
          // else. Other shapes keep the function's return type.
          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> concatParams = ((EvdeFen.Sql.SqlFormulaColumn)sqlColumn).GetParameters();
          if (concatParams != null) {
            if (concatParams.Size() == 3 && concatParams.Get(0) is EvdeFen.Sql.SqlValueExpression) {
              EvdeFen.Sql.SqlValueExpression expression = (EvdeFen.Sql.SqlValueExpression)concatParams.Get(0);

              EvdeFen.Sql.SqlOperationType type1;
              try {
                type1 = ExprFunction.ParseOperator(expression.GetParameterValueAsString());
              } catch (System.Exception e) {
                throw new NamedException("", Utilities.GetMessage(e));
              }
              if (type1 == EvdeFen.Sql.SqlOperationType.CONCAT) {
                type = 16;
              } else {
                type = 8;
              }
            } else if (concatParams.Size() > 0 && concatParams.Get(0) is EvdeFen.Sql.SqlOperationExpression) {
              EvdeFen.Sql.SqlOperationExpression expression = (EvdeFen.Sql.SqlOperationExpression)concatParams.Get(0);
              if (expression.GetOperator() == EvdeFen.Sql.SqlOperationType.CONCAT) {
                type = 16;
              } else {
                type = 8;
              }
            }
          }
        } else if (function is CaseFunction) {
          try {
            type = CaseFunction.InferResultType((EvdeFen.Sql.SqlFormulaColumn)sqlColumn, columnsByTable, columns);
          } catch (System.Exception) {
            // If inference throws, the column falls back to type code 16.
            type = 16;
          }
        } else if (type == -99 && ((function is AggregateFunction2) || (function is AggregateFunction) || (function is TypedColumnFunction))) {
          EvdeFen.Sql.SqlGeneralColumn col;
          EvdeFen.Sql.SqlFormulaColumn formulaCol = (EvdeFen.Sql.SqlFormulaColumn)sqlColumn;
          // Metadata is attached to the formula column (by alias) and to its first plain-column
          // argument (by name) only where it is missing and the name is found in the table list.
          if (formulaCol.GetMetadata() == null) {
            if (columns != null && columns.Contains(formulaCol.GetAlias())) {
              EvdeFen.Sql.SqlColumnMeta meta = new EvdeFen.Sql.SqlColumnMeta(columns.Remove(formulaCol.GetAlias()));
              formulaCol.SetMetadata(meta);
            }
          }

          EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = formulaCol.GetParameters();
          if (parameters.Size() > 0) {
            EvdeFen.Sql.SqlExpression expression = parameters.Get(0);
            if (expression is EvdeFen.Sql.SqlGeneralColumn) {
              col = (EvdeFen.Sql.SqlGeneralColumn)expression;
              if (col.GetMetadata() == null) {
                if (columns != null && columns.Contains(col.GetColumnName())) {
                  EvdeFen.Sql.SqlColumnMeta meta = new EvdeFen.Sql.SqlColumnMeta(columns.Remove(col.GetColumnName()));
                  col.SetMetadata(meta);
                }
              }
            }

            if (function is TypedColumnFunction) {
              type = ((TypedColumnFunction)function).GetResultDataType(formulaCol, expression);
            } else if (function is AggregateFunction) {
              type = ((AggregateFunction)function).GetReturnType(formulaCol, expression);
            } else if (function is AggregateFunction2) {
              type = ((AggregateFunction2)function).ResolveDataType(formulaCol, expression);
            }
          }
        }

        string javaType;
        // A type that is still unknown borrows the data type of the table column matching the
        // alias, when that type is known. Otherwise the name DATA_TYPE_NOT_SPECIFIED is used.
        if (type == -99) {
          if (metaInfo != null && metaInfo.GetDataType() != (-99)) {
            javaType = SqlMetadataHelper.TypeCodeToName(metaInfo.GetDataType());
          } else {
            javaType = "DATA_TYPE_NOT_SPECIFIED";
          }
        } else {
          javaType = SqlMetadataHelper.TypeCodeToName(type);
        }

        EvdeFen.Sql.ColumnInfo info = SqlMetadataHelper.CreateColumnFull("",
            "",
            "",
            sqlColumn.GetColumnName(),
            columnSize, // ColumnSize
            -1,
            javaType, // Type
            resolveAsReal_,
            true, // ReadOnly
            null,
            "This column is automatically generated and maps to the formula " + function.GetName(), // Description
            null,
            targetLength,
            false,
            null,
            false);

        string alias = sqlColumn.GetAlias();
        // The generated info is wrapped again with the select position and alias, then with the
        // collected extra info.
        info = new EvdeFen.Sql.ColumnInfo(position, null, null, info.GetColumnName(), alias, info);
        info = new EvdeFen.Sql.ColumnInfo(info, exInfo);
        sqlColumn.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(info));
      }
    }

    /// <summary>
    /// Types a constant column from the value registered under its alias. When no value is found,
    /// the metadata stays unset.
    /// </summary>
    private void resolveSqlConstantColumnMetaData(int position, EvdeFen.Sql.SqlColumn sqlColumn) {
      EvdeFen.Sql.SqlValue constant = (null == this.formulaResolver) ? null : this.formulaResolver.FindValue(sqlColumn.GetAlias());

      if (constant != null) {
        string type = "string";
        // A number becomes int when SchemaHelper.ParseInt accepts its text and double when that
        // call throws. A boolean becomes bool, and any other value stays string.
        if (constant.GetValueType() == EvdeFen.Sql.SqlValueType.NUMBER) {
          try {
            SchemaHelper.ParseInt(constant.GetValueAsString(null));
            type = "int";
          } catch (System.Exception) {
            type = "double";
          }
        } else if (constant.GetValueType() == EvdeFen.Sql.SqlValueType.BOOLEAN) {
          type = "bool";
        }

        EvdeFen.Sql.ColumnInfo info = SqlMetadataHelper.CreateColumn("", // Database
            "", // Owner
            "", // Table
            sqlColumn.GetAlias(), // Label
            -1, // ColumnSize
            type, // Type
            false,
            true, // ReadOnly
            "This column ia automatically generated and maps to a constant.");

        sqlColumn.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(info));
      }
    }

    /// <summary>
    /// Operation columns get type code 16 for CONCAT and 8 otherwise. They are attributed to this
    /// visitor's catalog, schema and default table, and unlike formula and constant columns they
    /// are not read-only.
    /// </summary>
    private void resolveSqlOpertionColumnMetaData(int position, EvdeFen.Sql.SqlColumn sqlColumn) {
      // Get the type
      int type;
      EvdeFen.Sql.SqlOperationExpression operationExpression = (EvdeFen.Sql.SqlOperationExpression)((EvdeFen.Sql.SqlOperationColumn)sqlColumn).GetExpr();
      if (operationExpression.GetOperator() == EvdeFen.Sql.SqlOperationType.CONCAT) {
        type = 16;
      } else {
        type = 8;
      }
      string javaType = SqlMetadataHelper.TypeCodeToName(type);

      EvdeFen.Sql.ColumnInfo info = SqlMetadataHelper.CreateColumn(this.catalog, // Database
          this.schema, // Owner
          this.defaultTableName, // Table
          sqlColumn.GetAlias(), // Label
          -1, // ColumnSize
          javaType, // Type
          false,
          false, // ReadOnly
          "This column ia automatically generated and maps to a operation column.");

      sqlColumn.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(info));
    }

    private int GetDefaultColumnSize() {
      // Needs a non-null connection, since the property is read from it directly.
      string sizeStr = connection.GetConnectionProperty("defaultcolumnsize");
      if (sizeStr == null || sizeStr.Length <= 0) {
        sizeStr = "2000";
      }
      return SchemaHelper.ParseInt(sizeStr);
    }
  }
}
