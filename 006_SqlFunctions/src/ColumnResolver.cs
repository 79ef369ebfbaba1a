/*
 * Builds, for one parsed statement, lookup tables from upper-cased column alias to either a
 * formula object or a constant value, so that computed and literal columns can be found by alias.
 * ResolveStatement clears both tables and then walks the select list of a select statement, or of
 * the statement wrapped by a cache statement, and descends recursively into subquery columns.
 * Formula and operation columns become formulas built by FormulaBuilder against the table's
 * columns. Those columns come from a caller-supplied cache keyed by lower-cased table name, or are
 * fetched from the connection and stored back into it. FindFormula and FindValue see only what the
 * last resolve collected.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal class ColumnResolver : FormulaResolverBase {
    private CacheDataConnection connection;
    private string functionSource;
    /// <summary>
    /// Keys are upper-cased aliases, and FindFormula and FindValue upper-case their argument, so
    /// lookups ignore case.
    /// </summary>
    private TypedHashtable<string, IFormula> formulas = new TypedHashtable<string, IFormula>();
    private TypedHashtable<string, SqlValue> values = new TypedHashtable<string, SqlValue>();

    public ColumnResolver(CacheDataConnection connection) {
      this.connection = connection;
      functionSource = null;
    }

    public IFormula FindFormula(string name) {
      string upper = name.ToUpper();
      IFormula r;
      if (formulas.ContainsKey(upper)) {
        r = formulas.Get(upper);
      } else {
        r = null;
      }
      return r;
    }

    public SqlValue FindValue(string name) {
      string upper = name.ToUpper();
      SqlValue r;
      if (values.ContainsKey(upper)) {
        r = values.Get(upper);
      } else {
        r = null;
      }
      return r;
    }

    /// <summary>
    /// A non-null source overrides the configured SourceResolvesFunctions option for every formula
    /// built afterwards; passing null goes back to reading the option.
    /// </summary>
    public void SetFunctionSource(string source) {
      functionSource = source;
    }

    public void Resolve(SqlParser parser, TypedHashtable<string, ColumnInfoCollection> tableColumns) {
      ResolveStatement(parser.GetStatement(), tableColumns);
    }

    public void ResolveStatement(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tableColumns) {
      // A null cache is replaced by a local empty one, so column sets fetched during this call are
      // not handed back to the caller.
      if (tableColumns == null) {
        tableColumns = new TypedHashtable<string, ColumnInfoCollection>();
      }
      // Clearing first keeps entries from a previously resolved statement out of the lookups.
      formulas.Clear();
      values.Clear();
      CollectColumns(statement, tableColumns);
    }

    private void CollectColumns(SqlStatement statement, TypedHashtable<string, ColumnInfoCollection> tableColumns) {
      SqlCollection<SqlColumn> sqlCollection = null;
      SqlTable sqlTable = null;
      if (statement is SqlSelectStatement) {
        sqlCollection = statement.GetColumns();
        sqlTable = statement.GetTable();
      } else if (statement is SqlCacheStatement && ((SqlCacheStatement)statement).GetCacheStatement() != null) {
        sqlCollection = ((SqlCacheStatement)statement).GetCacheStatement().GetColumns();
        sqlTable = ((SqlCacheStatement)statement).GetCacheStatement().GetTable();
      }
      if (sqlCollection != null) {
        string catalog = null;
        string schema = null;
        // An empty table name means there is no table: the column lookup is skipped and
        // FormulaBuilder receives null columns.
        string tableName = "";
        if (sqlTable != null) {
          catalog = sqlTable.GetCatalog();
          schema = sqlTable.GetSchema();
          tableName = sqlTable.GetValidName();
        }
        for (int i = 0; i < sqlCollection.Size(); i++) {
          SqlColumn sqlColumn = sqlCollection.Get(i);
          ColumnInfoCollection columns = null;
          if (sqlColumn is SqlFormulaColumn || sqlColumn is SqlOperationColumn) {
            if (!Utilities.IsNullOrEmpty(tableName)) {
              string key = tableName.ToLower();
              // The same cache is passed into subquery recursion and, when supplied, comes from
              // the caller, so each table's columns are fetched from the connection at most once
              // per cache.
              if (tableColumns.ContainsKey(key)) {
                columns = tableColumns.Get(key);
              } else {
                columns = connection.GetColumnSet(catalog, schema, tableName);
                tableColumns.Replace(key, columns);
              }
            }
            SqlFormulaColumn sqlFormulaColumn;
            if (sqlColumn is SqlFormulaColumn) {
              sqlFormulaColumn = (SqlFormulaColumn)sqlColumn;
            } else if (sqlColumn is SqlOperationColumn) {
              // An operation column is wrapped as a formula column named EXPR whose single
              // argument is the operation's expression, keeping its alias when present, so both
              // kinds go through FormulaBuilder the same way.
              SqlCollection<SqlExpression> expressions = new SqlCollection<SqlExpression>();
              expressions.Add(sqlColumn.GetExpr());
              string alias = null;
              if (sqlColumn.HasAlias()) {
                alias = sqlColumn.GetAlias();
              }
              if (!Utilities.IsNullOrEmpty(alias)) {
                sqlFormulaColumn = new SqlFormulaColumn("EXPR", alias, expressions);
              } else {
                sqlFormulaColumn = new SqlFormulaColumn("EXPR", expressions);
              }
            } else {
              throw ErrorFactory.W("Invalid column name '{0}'.", sqlColumn.GetColumnName(), new object[0]);
            }
            string source;
            if (functionSource == null) {
              source = MySqlDbOptions.optionBuilder.GetConfigAsString(DbOptions.SourceResolvesFunctions, "");
            } else {
              source = functionSource;
            }
            // The key is the original column's alias, not the wrapper's; formulas and constants
            // live in separate tables, so the same alias can appear in both.
            formulas.Replace(sqlColumn.GetAlias().ToUpper(), FormulaBuilder.Create(connection, statement, sqlFormulaColumn, tableName, columns, source));
          } else if (sqlColumn is SqlConstantColumn) {
            values.Replace(sqlColumn.GetAlias().ToUpper(), sqlColumn.Evaluate());
          } else if (sqlColumn is SqlSubQueryColumn) {
            // A subquery column adds no entry of its own; the subquery's select list is collected
            // into the same two tables, using the same Replace calls as outer columns.
            SqlSubQueryExpression sqlSubQueryExpression = (SqlSubQueryExpression)((SqlSubQueryColumn)sqlColumn).GetExpr();
            if (sqlSubQueryExpression != null) {
              CollectColumns(sqlSubQueryExpression.GetQuery(), tableColumns);
            }
          }
        }
      }
    }
  }
}
