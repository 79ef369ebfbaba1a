using System;

using MelmeTro;

using EvdeFen.Sql;

namespace Asn1Codec {
  /// <summary>
  /// Builds SQL text and SQL fragments (columns, criteria, ordering, grouping, limits, parameters)
  /// from parsed SQL statements.
  /// </summary>
  public class SqlTextBuilder {
    /// <summary>
    /// SQL Statement key(Table) type for user passed sql.
    /// </summary>
    public const string TableKey = "Table";

    /// <summary>
    /// SQL Statement key(Join Table) type for user passed sql.
    /// </summary>
    public const string JoinTableKey = "JoinTable";

    /// <summary>
    /// SQL Statement key(Temp Select Table) type for user passed sql.
    /// </summary>
    public const string TempSelectTableKey = "TempSelectTable";

    /// <summary>
    /// SQL Statement key(Query) type for user passed sql.
    /// </summary>
    public const string QueryKey = "Query";

    /// <summary>
    /// SQL Statement key(InsertSelect) type for user passed sql.
    /// </summary>
    public const string InsertSelectKey = "InsertSelect";

    /// <summary>
    /// SQL Statement key(UpsertSelect) type for user passed sql.
    /// </summary>
    public const string UpsertSelectKey = "UpsertSelect";

    /// <summary>
    /// SQL Statement key(UpdateSelect) type for user passed sql.
    /// </summary>
    public const string UpdateSelectKey = "UpdateSelect";

    /// <summary>
    /// SQL Statement key(DeleteSelect) type for user passed sql.
    /// </summary>
    public const string DeleteSelectKey = "DeleteSelect";

    /// <summary>
    /// SQL Statement key(AliasedQuery) type for user passed sql.
    /// </summary>
    public const string AliasedQueryKey = "AliasedQuery";

    /// <summary>
    /// SQL Statement key(MSQuery) type for user passed sql.
    /// </summary>
    public const string MsQueryKey = "MSQuery";

    /// <summary>
    /// SQL Statement key(Criteria) type for select statement.
    /// </summary>
    public const string CriteriaKey = "Criteria";

    /// <summary>
    /// SQL Statement key(Criteriaq) type for select statement.
    /// </summary>
    public const string AlternateCriteriaKey = "Criteriaq";

    /// <summary>
    /// SQL Statement key(CriteriaTempDB) type for select statement.
    /// </summary>
    public const string CriteriaTempDbKey = "CriteriaTempDB";

    /// <summary>
    /// SQL Statement key(OrderBy) type for select statement.
    /// </summary>
    public const string OrderByKey = "OrderBy";

    /// <summary>
    /// SQL Statement key(OrderByq) type for select statement.
    /// </summary>
    public const string AlternateOrderByKey = "OrderByq";

    /// <summary>
    /// SQL Statement key(GroupBy) type for select statement.
    /// </summary>
    public const string GroupByKey = "GroupBy";

    /// <summary>
    /// SQL Statement key(GroupByq) type for select statement.
    /// </summary>
    public const string AlternateGroupByKey = "GroupByq";

    /// <summary>
    /// SQL Statement key(Limit) type for select statement.
    /// </summary>
    public const string LimitKey = "Limit";

    /// <summary>
    /// SQL Statement key(Offset) type for select statement.
    /// </summary>
    public const string OffsetKey = "Offset";

    /// <summary>
    /// SQL Statement key(SelectColumns) type for select statement.
    /// </summary>
    public const string SelectColumnsKey = "SelectColumns";

    /// <summary>
    /// ParameterNames of Parameters
    /// </summary>
    public const string ParameterNamesKey = "ParameterNames";

    /// <summary>
    /// ParameterValues of Parameters
    /// </summary>
    public const string ParameterValuesKey = "ParameterValues";

    /// <summary>
    /// ParameterDataTypes of Parameters
    /// </summary>
    public const string ParameterDataTypesKey = "ParameterDataTypes";

    /// <summary>
    /// SQL Statement key(Is Join Query) type for select statement. This is for schema only use.
    /// </summary>
    public const string IsJoinKey = "IsJoin";

    /// <summary>
    /// SQL Statement key(Is Schema Only) type for select statement. This is for schema only use.
    /// </summary>
    public const string IsSchemaOnlyKey = "IsSchemaOnly";

    /// <summary>
    /// SQL Statement key(Null Updates) type for update statement.
    /// </summary>
    public const string NullUpdatesKey = "NullUpdates";

    /// <summary>
    /// Hints for providers.
    /// </summary>
    public const string BulkOperationColumnsKey = "BulkOperationColumns";

    /// <summary>
    /// Hints for providers.
    /// </summary>
    public const string TempTableColumnsKey = "TempTableColumns";

    private const int TypeCodeBoolean = 3;
    private const int TypeCodeDateTime = 5;
    private const int TypeCodeDate = 6;
    private const int TypeCodeString = 16;
    private const int TypeCodeTime = 17;

    /// <summary>
    /// Returns query from Insert Statement. Only works with Insert Select.
    /// </summary>
    /// <param name="stmt">Statement</param>
    /// <returns>Query</returns>
    public string GetInsertSelectSql(SqlStatement stmt) {
      return (((stmt is SqlInsertStatement) && (((SqlInsertStatement)stmt).GetSelect() != null)) ? TranslateQuery(((SqlInsertStatement)stmt).GetSelect()) : null);
    }
    public string GetUpsertSelectSql(SqlStatement stmt) {
      return (((stmt is SqlUpsertStatement) && (((SqlUpsertStatement)stmt).GetSelect() != null)) ? TranslateQuery(((SqlUpsertStatement)stmt).GetSelect()) : null);
    }
    public string GetUpdateSelectSql(SqlStatement stmt) {
      return (((stmt is SqlUpdateStatement) && (((SqlUpdateStatement)stmt).GetSelect() != null)) ? TranslateQuery(((SqlUpdateStatement)stmt).GetSelect()) : null);
    }
    public string GetDeleteSelectSql(SqlStatement stmt) {
      return (((stmt is SqlDeleteStatement) && (((SqlDeleteStatement)stmt).GetSelect() != null)) ? TranslateQuery(((SqlDeleteStatement)stmt).GetSelect()) : null);
    }

    /// <summary>
    /// Returns the table name from the SELECT portion of the DML statement
    /// </summary>
    /// <param name="stmt">Statement</param>
    /// <returns>Table name</returns>
    public string GetSelectTableName(SqlStatement stmt) {
      string tableName = "";
      if(stmt is SqlInsertStatement && ((SqlInsertStatement)stmt).GetSelect() != null) {
        tableName = ((SqlInsertStatement)stmt).GetSelect().GetTableName();
      }
      else if(stmt is SqlDeleteStatement && ((SqlDeleteStatement)stmt).GetSelect() != null) {
        tableName = ((SqlDeleteStatement)stmt).GetSelect().GetTableName();
      }
      else if(stmt is SqlUpdateStatement && ((SqlUpdateStatement)stmt).GetSelect() != null) {
        tableName = ((SqlUpdateStatement)stmt).GetSelect().GetTableName();
      } else if(stmt is SqlUpsertStatement && ((SqlUpsertStatement)stmt).GetSelect() != null) {
        tableName = ((SqlUpsertStatement)stmt).GetSelect().GetTableName();
      }
      return tableName;
    }

    /// <summary>
    /// Converts the statement to SQL.
    /// </summary>
    /// <param name="stmt">the statement</param>
    /// <returns>SQL string for the statement.</returns>
    public string BuildSql(SqlStatement stmt) {
      return TranslateQuery(stmt);
    }

    /// <summary>
    /// Parses the sql and rebuilds it; returns the sql unchanged when it cannot be parsed.
    /// </summary>
    /// <param name="sql">the sql</param>
    /// <returns>the rebuilt SQL string.</returns>
    public string ParseSqlText(string sql) {
      try {
        return ConnectionProvider.SqlServer.BuildStatement(SqlParser.Parse(sql));
      }
      catch(Exception e) {
        return sql;
      }
    }

    /// <summary>
    /// Gets Select Columns.
    /// </summary>
    /// <param name="dataSchemaUtil">the connection's function resolver</param>
    /// <param name="stmt">statement</param>
    /// <returns>select columns</returns>
    internal string BuildSelectColumnList(EvdeFen.Sql.IFunctionResolver dataSchemaUtil, SqlStatement stmt) {
      TextBuilder sb = new TextBuilder();

      if(stmt is SqlSelectStatement && stmt.GetColumns() != null) {
        SortableList addedColumns = new SortableList();

        foreach(SqlColumn col in stmt.GetColumns()) {
          // constant columns are skipped
          if(col is SqlConstantColumn) continue;

          // formula columns
          else if(col is SqlFormulaColumn) {
            SqlFormulaColumn sqlFormula = (SqlFormulaColumn)col;
            if(dataSchemaUtil.IsServerSideFunction(stmt.GetTableName(), sqlFormula.GetColumnName())) {
              AppendFormula(sqlFormula, sb);
            }
            else {
              AppendDependentColumns((SqlFormulaColumn)col, sb, addedColumns);
            }
          }
          // or a normal column
          else {
            if(addedColumns.Contains(col.GetColumnName())) {
              continue;
            }

            addedColumns.Add(col.GetColumnName());

            if(sb.Length > 0) {
              sb.Append(",");
            }
            sb.Append(col.GetColumnName());
          }
        }
      }

      // for empty or null columns.
      if(sb.Length == 0) {
        sb.Append("*");
      }

      return sb.ToString();
    }

    /// <summary>
    /// Gets criteria string.
    /// </summary>
    /// <param name="dataSchemaUtil">dataSchemaUtil</param>
    /// <param name="stmt">the select statement</param>
    /// <param name="castReal">cast real</param>
    /// <returns>the criteria</returns>
    public string BuildWhereClause(SqlStatement stmt, ColumnInfoCollection dataSchemaUtil, bool castReal) {
      TextBuilder buf = new TextBuilder();

      if(stmt is SqlSelectStatement && stmt.GetCriteria() != null) {
        CriteriaTranslate((SqlExpression)stmt.GetCriteria(), buf, dataSchemaUtil, stmt.GetColumns(), castReal);
      }

      string criteria = buf.ToString();
      if(criteria.Length > 2) {
        criteria = ByteConverter.Substring(criteria, 1, criteria.Length - 1);
      }
      return criteria;
    }

    /// <summary>
    /// Gets criteria string.
    /// </summary>
    /// <param name="dataSchemaUtil">dataSchemaUtil</param>
    /// <param name="stmt">the select statement</param>
    /// <returns>the criteria</returns>
    public string BuildCriteriaClause(SqlStatement stmt, ColumnInfoCollection dataSchemaUtil) {
      TextBuilder buf = new TextBuilder();

      if(stmt is SqlSelectStatement && stmt.GetCriteria() != null) {
        CriteriaTranslateq((SqlExpression)stmt.GetCriteria(), buf, ConnectionProvider.CsharpSqlite.GetRebuildOptions(), stmt.GetColumns(), dataSchemaUtil);
      }

      return buf.ToString();
    }

    /// <summary>
    /// Gets the orderby clause of the statement
    /// </summary>
    /// <param name="stmt">the select statement</param>
    /// <param name="kwutCase">true to enclose column names in brackets</param>
    /// <returns>the order by clause</returns>
    public string BuildOrderByClause(SqlStatement stmt, bool kwutCase) {
      TextBuilder buf = new TextBuilder();

      if(stmt is SqlQueryStatement) {
        SqlQueryStatement select = (SqlQueryStatement)stmt;
        if(select.GetOrderBy() != null) {
          SqlCollection<SqlOrderSpec> orderBy = select.GetOrderBy();
          int i = 0;
          foreach(SqlOrderSpec column in orderBy) {
            if(i++ > 0) {
              buf.Append(", ");
            }

            String columnName = column.GetResolvedColumnName();
            if(kwutCase) {
              buf.Append("[" + columnName + "]");
            }
            else {
              buf.Append(columnName);
            }
            buf.Append(" " + (column.GetOrder() == SortOrder.Asc ? "ASC" : "DESC"));
          }
        }
      }
      return buf.ToString();
    }

    /// <summary>
    /// Gets the groupby clause of the statement
    /// </summary>
    /// <param name="stmt">the select statement</param>
    /// <param name="kwutCase">true to enclose column names in brackets</param>
    /// <returns>the group by clause</returns>
    public string BuildGroupByClause(SqlStatement stmt, bool kwutCase) {
      TextBuilder buf = new TextBuilder();

      if(stmt is SqlSelectStatement && ((SqlSelectStatement)stmt).GetGroupBy() != null) {
        SqlCollection<SqlExpression> groupBy = ((SqlSelectStatement)stmt).GetGroupBy();

        int i = 0;
        foreach(SqlExpression column in groupBy) {
          if(column is SqlColumn) {
            if(i++ > 0) {
              buf.Append(", ");
            }

            if(kwutCase) {
              buf.Append("[" + ((SqlColumn)column).GetColumnName() + "]");
            }
            else {
              buf.Append(((SqlColumn)column).GetColumnName());
            }
          }
        }
      }

      return buf.ToString();
    }

    /// <summary>
    /// Gets the limit of the statement
    /// </summary>
    /// <param name="stmt">the statement</param>
    /// <returns>the limit</returns>
    public string GetLimitClause(SqlStatement stmt) {
      string queryStatement = "";
      if(stmt is SqlQueryStatement) {
        if(stmt is SqlSelectStatement && ((SqlQueryStatement)stmt).GetLimit() >= 0) {
          queryStatement = "" + ((SqlQueryStatement)stmt).GetLimit();
        }
      }

      return queryStatement;
    }

    /// <summary>
    /// Gets the Offset of the statement
    /// </summary>
    /// <param name="stmt">the statement</param>
    /// <returns>the offset</returns>
    public string GetOffsetClause(SqlStatement stmt) {
      string queryStatement = "";
      if(stmt is SqlQueryStatement) {
        if(stmt is SqlSelectStatement && ((SqlQueryStatement)stmt).GetOffset() >= 0) {
          queryStatement = "" + ((SqlQueryStatement)stmt).GetOffset();
        }
      }

      return queryStatement;
    }

    /// <summary>
    /// Gets Parameter Names.
    /// </summary>
    /// <param name="param">the parameters</param>
    /// <returns>parameter names</returns>
    public string GetParameterNames(QueryParameterCollection param) {
      string s = "";

      if(param == null) {
        return s;
      }
      for(int i = 0; i < param.Size(); ++i) {
        if(i > 0) {
          s = s + ",";
        }
        QueryParameter p = param.Get(i);
        s = s + p.GetName();
      }

      return s;
    }

    /// <summary>
    /// Gets Parameter Values.
    /// </summary>
    /// <param name="param">the parameters</param>
    /// <returns>values values</returns>
    public string GetParameterValues(QueryParameterCollection param) {

      if(param == null) {
        return "";
      }

      int paramSize = param.Size();
      String[] paramValues = new String[paramSize];

      for(int i = 0; i < paramSize; ++i) {
        QueryParameter p = param.Get(i);
        paramValues[i] = p.GetValueAsString();
      }

      return StringUtil.Join(",", paramValues);
    }

    /// <summary>
    /// Gets Parameter Data Types.
    /// </summary>
    /// <param name="param">the parameters</param>
    /// <returns>datatypes</returns>
    public string GetParameterDataTypes(QueryParameterCollection param) {
      string s = "";
      if(param == null) {
        return s;
      }
      for(int i = 0; i < param.Size(); ++i) {
        if(i > 0) {
          s = s + ",";
        }
        QueryParameter p = param.Get(i);
        s = s + SqlMetadataHelper.TypeNameFromCode(p.GetDataType());
      }
      return s;
    }
    
    /// <summary>
    /// Gets the table name of the statement, or an empty string for other statement types.
    /// </summary>
    /// <param name="stmt">stmt</param>
    /// <returns>the table name</returns>
    public string GetTableNameOrEmpty(SqlStatement stmt) {
      string tableName;
      if(stmt is SqlSelectStatement || stmt is SqlInsertStatement || stmt is SqlUpsertStatement
          || stmt is SqlDeleteStatement || stmt is SqlUpdateStatement || stmt is SqlGetDeletedStatement) {
        tableName = stmt.GetTableName();
      }
      else {
        tableName = "";
      }
      return tableName;
    }

    public string GetIsJoinFlag(SqlStatement stmt) {
      string joinKey = "false";
      if(stmt is SqlSelectStatement) {
        if(((SqlSelectStatement)stmt).GetJoins() != null && ((SqlSelectStatement)stmt).GetJoins().Size() > 0) {
          joinKey = "true";
        }
      }

      return joinKey;
    }

    /// <summary>
    /// Gets the joined table names of a select statement. This is for schema only.
    /// </summary>
    /// <param name="stmt">stmt</param>
    /// <returns>the joined table names, separated by commas, or "false" when there is no join</returns>
    public string BuildJoinTableNames(SqlStatement stmt) {
      string joinKey = "false";
      if(stmt is SqlSelectStatement) {
        if(((SqlSelectStatement)stmt).GetJoins() != null && ((SqlSelectStatement)stmt).GetJoins().Size() > 0) {
          joinKey = "";
          foreach(SqlJoin sqljoin in ((SqlSelectStatement)stmt).GetJoins()) {
            if(joinKey.Length > 0) {
              joinKey = joinKey + ",";
            }
            joinKey = joinKey + sqljoin.GetTableName();
          }
        }
      }

      return joinKey;
    }

    /// <summary>
    /// Gets Null Updates.
    /// </summary>
    /// <param name="stmt">stmt</param>
    /// <returns>values</returns>
    public string BuildNullUpdateColumns(SqlStatement stmt) {
      TextBuilder buf = new TextBuilder(200);

      if(stmt is SqlUpdateStatement) {
        SqlUpdateStatement update = (SqlUpdateStatement)stmt;
        foreach(ISqlElement col in update.GetColumns()) {
          bool addcolumns = false;
          if(((SqlColumn)col).IsValueNull()) {
            addcolumns = true;
          }
          else if(((SqlColumn)col).IsValueParameter()) {
            SqlExpression expr = (SqlValueExpression)((SqlColumn)col).GetValueExpr();
            if(!(expr is SqlValueExpression && ((SqlValueExpression)expr).GetParameterValue() != null)) {
              addcolumns = true;
            }
          }

          if(addcolumns) {
            if(buf.Length > 0) {
              buf.Append(",");
            }
            buf.Append(((SqlColumn)col).GetColumnName());
          }
        }
      }

      return buf.ToString();
    }

    /// <summary>
    /// Needed so temp table gets created with the proper columns
    /// </summary>
    /// <param name="stmt">Statement</param>
    /// <returns>Column Names</returns>
    public string GetBulkColumnNames(SqlStatement stmt) {
      SqlCollection<string> columnNames = null;
      if((stmt is SqlInsertStatement) && ((SqlInsertStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlInsertStatement)stmt).GetColumnNames();
      }
      else if((stmt is SqlUpdateStatement) && ((SqlUpdateStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlUpdateStatement)stmt).GetColumnNames();
      }
      else if((stmt is SqlUpsertStatement) && ((SqlUpsertStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlUpsertStatement)stmt).GetColumnNames();
      }
      else if((stmt is SqlDeleteStatement) && ((SqlDeleteStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlDeleteStatement)stmt).GetSelect().GetColumnNames();
      }

      if(columnNames != null) {
        TextBuilder buf = new TextBuilder();
        foreach(string col in columnNames) {
          if(buf.Length > 0) {
            buf.Append(",");
          }
          buf.Append("[" + col + "]");
        }
        return buf.ToString();
      }
      else {
        return "";
      }
    }

    /// <summary>
    /// Needed so temp table gets created with the proper columns
    /// </summary>
    /// <param name="stmt">Statement</param>
    /// <returns>Column Names</returns>
    public string GetTempTableColumnNames(SqlStatement stmt) {
      SqlCollection<string> columnNames = null;
      if((stmt is SqlInsertStatement) && ((SqlInsertStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlInsertStatement)stmt).GetSelect().GetColumnNames();
      }
      else if((stmt is SqlUpdateStatement) && ((SqlUpdateStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlUpdateStatement)stmt).GetSelect().GetColumnNames();
      }
      else if((stmt is SqlUpsertStatement) && ((SqlUpsertStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlUpsertStatement)stmt).GetSelect().GetColumnNames();
      }
      else if((stmt is SqlDeleteStatement) && ((SqlDeleteStatement)stmt).GetSelect() != null) {
        columnNames = ((SqlDeleteStatement)stmt).GetSelect().GetColumnNames();
      }

      if(columnNames is SqlCollection<string>) {
        TextBuilder buf = new TextBuilder();
        foreach(string col in columnNames) {
          if(buf.Length > 0) {
            buf.Append(",");
          }
          buf.Append("[" + col + "]");
        }
        return buf.ToString();
      }
      else {
        return "";
      }
    }


    #region private methods

    /// <summary>
    /// Appends Dependent Columns
    /// </summary>
    /// <param name="parentFormula">the SQL formula</param>
    /// <param name="buf">output</param>
    /// <param name="addedColumns">columns</param>
    private void AppendDependentColumns(SqlFormulaColumn parentFormula, TextBuilder buf, SortableList addedColumns) {
      foreach(SqlExpression expr in parentFormula.GetParameters()) {
        if(expr is SqlColumn) {
          SqlColumn col = (SqlColumn)expr;

          if(col is SqlFormulaColumn) {
            AppendDependentColumns((SqlFormulaColumn)col, buf, addedColumns);
          }
          else {
            if(addedColumns.Contains(col.GetColumnName())) {
              continue;
            }

            addedColumns.Add(col.GetColumnName());

            if(buf.Length > 0) {
              buf.Append(",");
            }
            buf.Append(col.GetColumnName());
          }
        }
      }
    }

    /// <summary>
    /// Appends Formula
    /// </summary>
    /// <param name="formula">the formula</param>
    /// <param name="buf">output</param>
    private void AppendFormula(SqlFormulaColumn formula, TextBuilder buf) {
      bool first = true;

      if(buf.Length > 0) {
        buf.Append(",");
      }

      buf.Append(formula.GetColumnName() + "(");

      foreach(SqlExpression expr in formula.GetParameters()) {
        if(expr is SqlColumn) {
          SqlColumn col = (SqlColumn)expr;
          if(col is SqlFormulaColumn) {
            buf.Append(((SqlFormulaColumn)col).GetColumnName() + "(");
            AppendFormula((SqlFormulaColumn)col, buf);
            buf.Append(")");
          }
          else {
            if(first == false) {
              buf.Append(",");
            }
            else {
              first = false;
            }
            buf.Append(col.GetColumnName());
          }
        }
      }
      buf.Append(")");
    }

    /// <summary>
    /// Recursive method to build the criteria string, used for dbs with no distributed query support.
    /// </summary>
    /// <param name="clause">select criteria</param>
    /// <param name="buf">destination buf</param>
    /// <param name="dataSchemaUtil">data schema utility</param>
    /// <param name="columns">result columns</param>
    /// <param name="castReal">Cast Real</param>
    private void CriteriaTranslate(SqlExpression clause, TextBuilder buf, ColumnInfoCollection dataSchemaUtil, SqlCollection<SqlColumn> columns, bool castReal) {
      if(!(clause is SqlCondition)) {
        SqlCriteria criteria = (SqlCriteria)clause;

        CriteriaTranslate2(criteria, buf, columns, castReal, dataSchemaUtil);
      }
      else {
        SqlCondition cond = (SqlCondition)clause;
        buf.Append("(");
        CriteriaTranslate(cond.GetLeft(), buf, dataSchemaUtil, columns, castReal);

        buf.Append(" ");
        switch(cond.GetLogicOp()) {
          case SqlLogicalOperator.And:
            buf.Append("AND ");
            break;
          case SqlLogicalOperator.Or:
            buf.Append("OR ");
            break;
          default:
            break;
        }

        CriteriaTranslate(cond.GetRight(), buf, dataSchemaUtil, columns, castReal);
        buf.Append(")");
      }
    }


    /// <summary>
    /// Builds the criteria for the leaf nodes of the calling method.
    /// </summary>
    /// <param name="criteria">the select criteria</param>
    /// <param name="buf">destination buffer</param>
    /// <param name="columns">the columns</param>
    /// <param name="castReal">cast real</param>
    /// <param name="dataSchemaUtil">the dataSchemaUtil</param>
    /// <returns>The column name used for the current criteria</returns>
    private String CriteriaTranslate2(SqlCriteria criteria, TextBuilder buf, SqlCollection<SqlColumn> columns, bool castReal, ColumnInfoCollection dataSchemaUtil) {
      //Replace aliases with actual column names.
      Object leftName = criteria.GetResolvedLeftName();
      foreach(SqlColumn col in columns) {

        if(col is SqlFormulaColumn) {
          continue;
        }

        if(unauth_rst.StringsEqual(col.GetAlias(), (String)leftName, 330, 311)) {
          leftName = col.GetColumnName();
        }
      }

      buf.Append("(");
      if(castReal) {
        buf.Append("[" + leftName + "]");
      }
      else {
        buf.Append((String)leftName);
      }
      buf.Append(" ").Append(unauth_rst.NormalizeName(criteria.GetOperatorAsString(), 896, 982)).Append(" ");

      SqlExpression value = criteria.GetRight();

      // Convert string value expression to numeric if the column is numeric
      if(criteria.IsRightParameter()) {
        SqlValueExpression valueExpr = (SqlValueExpression)criteria.GetRight();
        if(valueExpr != null && valueExpr.GetParameterValue() != null) {
          SqlValueType valueType = SqlValueType.STRING;
          string columnType = "string";
          if(dataSchemaUtil.ContainsKey((String)leftName)) {
            columnType = MelmeTro.includes.infoModal_rst.GetPathPart(dataSchemaUtil.GetKeyName((String)leftName, "SystemDataType"), 421, 402);
          }
          if(!unauth_rst.StringsEqual(columnType, "string", 56, 69)) {
            valueType = SqlValueType.NUMBER;
          }
          value = new SqlValueExpression(valueType, valueExpr.GetParameterValueAsString());
        }
      }

      if(IntParser.IsParameter(value)) {
        buf.Append(((SqlValueExpression)value).GetParameterName());
      }
      else {
        try {
          buf.Append(SqlTokenizer.Quote(value.Evaluate()));
        }
        catch(Exception e) {
          throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
        }
      }

      buf.Append(")");
      return (String)leftName;
    }

    /// <summary>
    /// Recursive method to build the criteria string with bound parameters.
    /// </summary>
    /// <param name="clause">the criteria</param>
    /// <param name="buf">destination buf</param>
    /// <param name="opts">rebuild options</param>
    /// <param name="columns">the columns</param>
    /// <param name="dataSchemaUtil">the column information</param>
    private void CriteriaTranslateq(SqlExpression clause, TextBuilder buf, RebuildOptions opts, SqlCollection<SqlColumn> columns, ColumnInfoCollection dataSchemaUtil) {
      if(clause is SqlCondition) {
        SqlCondition cond = (SqlCondition)clause;
        buf.Append("(");
        CriteriaTranslateq(cond.GetLeft(), buf, opts, columns, dataSchemaUtil);

        buf.Append(" ");
        switch(cond.GetLogicOp()) {
          case SqlLogicalOperator.And:
            buf.Append("AND ");
            break;
          case SqlLogicalOperator.Or:
            buf.Append("OR ");
            break;
          default:
            break;
        }

        CriteriaTranslateq(cond.GetRight(), buf, opts, columns, dataSchemaUtil);
        buf.Append(")");
        return;
      }

      SqlCriteria criteria = (SqlCriteria)clause;
      Object colobj = ((SqlColumn)(criteria.GetLeft())).GetColumnName();

      //Replace aliases with actual column names.
      foreach(SqlColumn col in columns) {

        if(col is SqlFormulaColumn) {
          continue;
        }

        if((colobj is string) && unauth_rst.StringsEqual((String)colobj, col.GetAlias(), 405, 488)) {
          colobj = col.GetColumnName();
        }
      }

      int colDataType = TypeCodeString;
      if(dataSchemaUtil.ContainsKey(((string)colobj))) {
        colDataType = dataSchemaUtil.DataTypeByName(((string)colobj));
      }

      buf.Append("(");
      CriteriaLeftTranslate(criteria, buf, opts, colDataType);
      if(criteria.GetOperatorAsString() != null && criteria.GetOperatorAsString().Length > 0) {
        buf.Append(" ").Append(unauth_rst.NormalizeName(criteria.GetOperatorAsString(), 6, 80)).Append(" ");
        CriteriaRightTranslate(criteria, buf, criteria.GetRight(), opts, colDataType);
      }
      buf.Append(")");
      return;
    }

    /// <summary>
    /// builds the left operand of an SqlCriteria object
    /// </summary>
    /// <param name="buf">destination buffer</param>
    /// <param name="criteria">the selection criteria</param>
    /// <param name="opts">rebuild options</param>
    /// <param name="colDataType">the column type code</param>
    private void CriteriaLeftTranslate(SqlCriteria criteria, TextBuilder buf, RebuildOptions opts, int colDataType) {
      if(criteria.GetLeft() is SqlFormulaColumn) {
        SqlBuilder astLeft = null;
        try {
          astLeft = SqlBuilder.CreateBuilder();
          astLeft.BuildExpr(criteria.GetLeft());
        }
        catch(Exception e) {
          throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
        }

        try {
          buf.Append(astLeft.Build());
        }
        catch(Exception e) {
          throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
        }
      }
      else if(criteria.IsLeftParameter()) {
        buf.Append(((SqlValueExpression)criteria.GetLeft()).GetValueAsNamedParameter(opts));
      }
      else {
        SqlValue value = null;
        try {
          value = criteria.GetLeft().Evaluate();
        }
        catch(Exception e) {
          throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
        }

        if(colDataType == TypeCodeTime && !criteria.IsRightParameter() && !(criteria.GetRight() is SqlFormulaColumn)) {
          buf.Append("time(").Append(SqlTokenizer.Quote(value, opts)).Append(")");
        }
        else {
          buf.Append(SqlTokenizer.Quote(value, opts));
        }
      }
    }

    /// <summary>
    /// Builds the right operand of an SqlCriteria object
    /// </summary>
    /// <param name="buf">the destination buffer</param>
    /// <param name="criteria">the selection criteria</param>
    /// <param name="right">the right expression</param>
    /// <param name="opts">rebuild options</param>
    /// <param name="colDataType">the column type code</param>
    private void CriteriaRightTranslate(SqlCriteria criteria, TextBuilder buf, SqlExpression right, RebuildOptions opts, int colDataType) {
      if(criteria.GetRight() is SqlFormulaColumn) {
        SqlBuilder ast = null;
        try {
          ast = SqlBuilder.CreateBuilder();
          buf.Append(ast.BuildExpr(criteria.GetRight()));
        }
        catch(Exception e) {
          throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
        }
      }
      else if(IntParser.IsParameter(right)) {
        buf.Append(((SqlValueExpression)right).GetValueAsNamedParameter(opts));
      }
      else {
        SqlValue value = null;
        try {
          value = right.Evaluate();
        }
        catch(Exception e) {
          throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
        }

        if(colDataType == TypeCodeBoolean) {
          try {
            value = new SqlValue(SqlValueType.BOOLEAN, value.GetValueAsBool(false) ? "'true'" : "'false'");
          }
          catch(Exception e) {
            throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
          }

          buf.Append(value.GetValueAsString(""));
        }
        else if(colDataType == TypeCodeDate || colDataType == TypeCodeDateTime || colDataType == TypeCodeTime) {
          //Deal with dates and times.
          FlexDate dateTime = FlexDate.TryParse(value.GetValueAsString(""));
          if(colDataType == TypeCodeTime) {
            value = new SqlValue(SqlValueType.STRING, dateTime.FormatWith("yyyy-MM-dd'T'HH:mm:ss"));
            buf.Append("time('" + value.GetValueAsString("") + "')");
          }
          else {
            value = new SqlValue(SqlValueType.STRING, dateTime.FormatWith(null));
            buf.Append(SqlTokenizer.Quote(value, opts));
          }
        }
        else {
          buf.Append(SqlTokenizer.Quote(value, opts));
        }
      }
    }

    /// <summary>
    /// Converts the AST to SQL using the configured dialect.
    /// </summary>
    /// <param name="stmt">the statement</param>
    /// <returns>SQL</returns>
    private string TranslateQuery(SqlStatement stmt) {
      try {
        return SqlBuilder.CreateBuilder(ConfigReader.Instance.GetConfigAsString(DbOptions.Dialect)).Build(stmt);
      }
      catch(Exception e) {
        throw new MIRORELException("", MimeCodecException.GetExceptionText(e));
      }
    }
    #endregion
  }
}
