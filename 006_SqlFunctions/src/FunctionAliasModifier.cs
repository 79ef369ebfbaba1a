/*
 * Rewrites a parsed select so that column aliases and client-evaluated functions are resolved
 * before the query reaches the source. The constructor records the statement's select list,
 * splitting it into plain columns (general and constant) and formula columns; the visit overrides
 * use these lists while the base SqlModifier walks the clauses. In the select list, columns are
 * resolved against the plain columns unless the source resolves aliases itself. Formulas that are
 * not server-side are replaced by the columns they reference, and constant columns may be dropped.
 * In ORDER BY, GROUP BY and HAVING, a name matching a formula alias is replaced by that formula.
 */
using System.Collections.Generic;

using EvdeFen.Sql;

namespace SqlFunctions {
  internal class FunctionAliasModifier : SqlModifier {
    private IFunctionResolver functionResolver;
    private DbOption dbOption;
    private SqlCollection<SqlColumn> plainColumns;
    /// <summary>
    /// Filled once from the original select list; rewrites made during the visit do not update
    /// these lists.
    /// </summary>
    private SqlCollection<SqlFormulaColumn> formulaColumns;
    private SqlParser parser;

    public FunctionAliasModifier(SqlParser parser, IFunctionResolver resolver, DbOption option) {
      functionResolver = resolver;
      dbOption = option;
      this.parser = parser;
      CollectColumns();
    }

    private void CollectColumns() {
      plainColumns = new SqlCollection<SqlColumn>();
      formulaColumns = new SqlCollection<SqlFormulaColumn>();
      using (IEnumerator<SqlColumn> enumerator = parser.GetStatement().GetColumns().GetEnumerator()) {
        SqlColumn sqlColumn;
        while (enumerator.MoveNext()) {
          sqlColumn = enumerator.Current;
          if (sqlColumn is SqlGeneralColumn) {
            plainColumns.Add(sqlColumn);
          } else if (sqlColumn is SqlFormulaColumn) {
            formulaColumns.Add((SqlFormulaColumn)sqlColumn);
          } else if (sqlColumn is SqlConstantColumn) {
            plainColumns.Add(sqlColumn);
          }
        }
      }
    }

    /// <summary>
    /// Aliases are resolved here only when the options say the source does not resolve them itself.
    /// </summary>
    private bool ShouldResolveAliases() {
      return !dbOption.GetSourceResolvesAliases();
    }

    private bool IsServerSideFunction(string tableName, SqlFormulaColumn column) {
      return functionResolver.IsServerSideFunction(tableName, column.GetColumnName());
    }

    protected override SqlColumn Visit(SqlColumn c) {
      if (_clause == CLAUSE_TYPE.COLUMNS) {
        if (ShouldResolveAliases()) {
          c = Asn1Codec.SqlQueryRewriter.ResolveColumn(c, plainColumns);
        }
      } else if (_clause == CLAUSE_TYPE.ORDERBY || _clause == CLAUSE_TYPE.GROUPBY || _clause == CLAUSE_TYPE.HAVING) {
        bool flag = false;
        SqlFormulaColumn matchedFormula = null;
        if (c is SqlGeneralColumn) {
          using (SqlCollectionEnum<SqlFormulaColumn> enumerator = formulaColumns.GetEnumerator()) {
            SqlFormulaColumn sqlFormulaColumn;
            while (enumerator.MoveNext()) {
              sqlFormulaColumn = enumerator.Current;
              // The match is case-insensitive, compares the formula's alias with the referencing
              // column's name, and stops at the first matching formula.
              if (sqlFormulaColumn.HasAlias() && Utilities.EqualsIgnoreCase(sqlFormulaColumn.GetAlias(), c.GetColumnName())) {
                flag = true;
                matchedFormula = sqlFormulaColumn;
                break;
              }
            }
          }
        }
        if (flag) {
          // A formula match replaces the reference even when the source resolves aliases.
          c = matchedFormula;
        } else if (ShouldResolveAliases()) {
          c = Asn1Codec.SqlQueryRewriter.ResolveColumn(c, plainColumns);
          if (c.HasAlias()) {
            // An alias carried over from the resolved select-list column is removed in these
            // clauses.
            c = StripAlias(c);
          }
        }
      }
      return c;
    }

    protected override SqlOrderSpec Visit(SqlOrderSpec c) {
      if (_clause == CLAUSE_TYPE.ORDERBY && c.GetExpr() is SqlColumn) {
        SqlColumn sqlColumn = (SqlColumn)c.GetExpr();
        SqlColumn sqlColumn2 = Visit((SqlColumn)c.GetExpr());
        // A new order spec is built only when the column visit returned a different object; it
        // keeps the order direction and null ordering.
        if (sqlColumn != sqlColumn2) {
          c = new SqlOrderSpec(sqlColumn2, c.GetOrder(), c.IsNullsFirst(), c.HasNulls());
        }
      }
      return c;
    }

    protected override SqlCollection<K> Visit<K>(SqlCollection<K> c) {
      SqlCollection<K> sqlCollection = new SqlCollection<K>();
      bool flag = false;
      using (SqlCollectionEnum<K> enumerator = c.GetEnumerator()) {
        K k;
        while (enumerator.MoveNext()) {
          k = enumerator.Current;
          if (k is SqlColumn) {
            SqlColumn sqlColumn = Visit((SqlColumn)(object)k);
            // Reference inequality marks the list as changed, and that decides whether the new
            // collection or the original one is returned.
            if ((object)sqlColumn != (object)k) {
              flag = true;
            }
            string tableName = _statement.GetTableName();
            if (_clause == CLAUSE_TYPE.COLUMNS && sqlColumn is SqlFormulaColumn) {
              // A formula the resolver does not report as server-side is removed and replaced by
              // the flattened columns it references, so the source is asked only for its inputs.
              if (!IsServerSideFunction(tableName, (SqlFormulaColumn)sqlColumn)) {
                SqlCollection<SqlColumn> expandedColumns = Asn1Codec.SqlQueryRewriter.FlattenReferencedColumns(sqlColumn, plainColumns, functionResolver, tableName);
                using (SqlCollectionEnum<SqlColumn> enumerator2 = expandedColumns.GetEnumerator()) {
                  while (enumerator2.MoveNext()) {
                    SqlColumn item = enumerator2.Current;
                    sqlCollection.Add((K)(object)item);
                  }
                }
                flag = true;
                continue;
              }
              sqlCollection.Add((K)(object)sqlColumn);
              continue;
            } else {
              if (_clause == CLAUSE_TYPE.COLUMNS && sqlColumn is SqlOperationColumn) {
                sqlCollection.Add((K)(object)sqlColumn);
                continue;
              }
              // Constant columns are dropped from the select list when the source does not resolve
              // constants; ColumnResolver evaluates constants from the unrewritten query.
              if (!dbOption.GetSourceResolvesConstantColumns() && _clause == CLAUSE_TYPE.COLUMNS && sqlColumn is SqlConstantColumn) {
                flag = true;
                continue;
              }
              sqlCollection.Add((K)(object)sqlColumn);
              continue;
            }
          } else if (k is SqlOrderSpec) {
            SqlOrderSpec sqlOrderSpec = Visit((SqlOrderSpec)(object)k);
            if ((object)sqlOrderSpec != (object)k) {
              if (sqlOrderSpec != null) {
                sqlCollection.Add((K)(object)sqlOrderSpec);
              }
              flag = true;
            } else {
              sqlCollection.Add(k);
            }
          } else {
            sqlCollection.Add(k);
          }
        }
      }
      if (flag) {
        // If every column was dropped, for example a select of two constants when the source does
        // not resolve constants, a constant column COLUMN0 with value 1 is added so the select
        // list is never empty.
        if (_clause == CLAUSE_TYPE.COLUMNS && 0 == sqlCollection.Size()) {
          SqlColumn placeholder = new SqlConstantColumn("COLUMN0", new SqlValueExpression(SqlValueType.NUMBER, "1"));
          sqlCollection.Add((K)(object)placeholder);
        }
        return sqlCollection;
      }
      return c;
    }

    /// <summary>
    /// Rebuilds general and constant columns without their alias; other column types are returned
    /// unchanged even when aliased.
    /// </summary>
    private static SqlColumn StripAlias(SqlColumn column) {
      SqlColumn result = column;
      if (column.HasAlias()) {
        if (column is SqlGeneralColumn) {
          SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)column;
          result = new SqlGeneralColumn(sqlGeneralColumn.GetTable(), sqlGeneralColumn.GetColumnName(), sqlGeneralColumn.GetValueExpr());
        } else if (column is SqlConstantColumn) {
          SqlConstantColumn sqlConstantColumn = (SqlConstantColumn)column;
          result = new SqlConstantColumn((SqlValueExpression)sqlConstantColumn.GetExpr());
        }
      }
      return result;
    }
  }
}
