/*
 * Runs a chosen set of rewrite passes over a parsed SQL query statement, and provides helpers that
 * alias select columns and collect the columns an expression refers to. Normalize and
 * NormalizeOrThrow both call RunAllNormalizations. It expands the option into a list of passes and
 * sends each one through ApplyNormalization, so every pass receives the statement returned by the
 * one before it. An exception from a pass is collected and the remaining passes still run.
 * Normalize stores the collected errors in configuration.i, where LastError reads them back, while
 * NormalizeOrThrow throws them.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace Asn1Codec {
  public sealed partial class SqlQueryRewriter {
    private const string CriteriaSubQueryLabel = "normalizeCriteriaSubQuery";
    private const string TableExprWithQueryName = "normalizeTableExprWithQuery";
    private const string NestedQueryTableNameName = "normalizeNestedQueryTableName";
    private const string ImplicitJoinName = "normalizeImplicitJoin";
    private const string NestedJoinName = "normalizeNestedJoin";
    /// <summary>
    /// Label given to the AggregateErrorException built by both Normalize and NormalizeOrThrow.
    /// </summary>
    private const string NormalizeName = "normalize";

    /// <summary>
    /// Returns the statement as left by every pass that completed, even when some passes failed.
    /// configuration.i is written only when at least one error was collected, so a run with no
    /// errors leaves it as it was.
    /// </summary>
    public SqlStatement Normalize(NormalizationOption option, SqlStatement statement) {
      TypedList<Exception> errors = new TypedList<Exception>();
      SqlStatement result = RunAllNormalizations(option, statement, errors);
      if (errors.GetCount() > 0) {
        configuration.i = new AggregateErrorException(NormalizeName, errors);
      }
      return result;
    }

    /// <summary>
    /// The as cast returns null when configuration.i holds something other than an Exception.
    /// </summary>
    public Exception LastError() {
      return configuration.i as Exception;
    }

    /// <summary>
    /// Same pipeline as Normalize, but when any pass fails the partial result is discarded and all
    /// errors are thrown together.
    /// </summary>
    public static SqlStatement NormalizeOrThrow(NormalizationOption option, SqlStatement statement) {
      TypedList<Exception> errors = new TypedList<Exception>();
      SqlStatement result = RunAllNormalizations(option, statement, errors);
      if (errors.GetCount() > 0) {
        throw new AggregateErrorException(NormalizeName, errors);
      }
      return result;
    }

    /// <summary>
    /// A pass that throws leaves result unchanged, because result is reassigned only after
    /// ApplyNormalization returns. The following pass then works on the output of the last
    /// successful one.
    /// </summary>
    private static SqlStatement RunAllNormalizations(NormalizationOption option, SqlStatement statement, IList<Exception> errors) {
      SqlStatement result = statement;
      TypedList<NormalizationOptions> options = ToNormalizationOptions(option);
      // Statements that are not queries, or that fail HasColumnsAndTable, are returned untouched
      // with no errors.
      if (statement is SqlQueryStatement && HasColumnsAndTable(statement)) {
        for (int i = 0; i < options.GetCount(); i++) {
          try {
            // Checked again before each pass because an earlier pass may return a statement that
            // fails the check. Every later pass is then skipped without an error.
            if (HasColumnsAndTable(result)) {
              result = ApplyNormalization(options.Get(i), result);
            }
          } catch (Exception ex) {
            errors.Add(ex);
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Maps one option to its rewrite. Each branch casts to SqlQueryStatement, and a failed cast is
    /// collected by RunAllNormalizations like any other pass error. An option that no branch
    /// matches returns the statement unchanged.
    /// </summary>
    private static SqlStatement ApplyNormalization(NormalizationOptions option, SqlStatement statement) {
      SqlStatement result = statement;
      if (option == NormalizationOptions.ImplicitCrossJoin) {
        result = NormalizeNestedQuery((SqlQueryStatement)result, JoinType.CROSS);
      } else if (option == NormalizationOptions.ImplicitNaturalJoin) {
        result = NormalizeNestedQuery((SqlQueryStatement)result, JoinType.NATURAL);
      } else if (option == NormalizationOptions.ImplicitCommaJoin) {
        result = NormalizeNestedQuery((SqlQueryStatement)result, JoinType.COMMA);
      } else if (option == NormalizationOptions.ImplicitInnerJoin) {
        result = NormalizeNestedQuery((SqlQueryStatement)result, JoinType.INNER);
      } else if (option == NormalizationOptions.EquiInnerJoin) {
        result = FlattenInnerJoins((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.TableExprWithQuery && HasNestedQueryTable(statement.GetTable())) {
        result = NormalizeTableExpression((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.CriteriaInJoin) {
        result = WrapInnerJoinSelect((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.ResolveTableAlias) {
        result = ResolveQueryReferences((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.CriteriaWithSubQuery) {
        result = WrapInNestedQuery((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.CriteriaWithNot) {
        result = RebuildWithRewrittenCriteria((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.Criteria) {
        result = RebuildWithSimplifiedCriteria((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.FixUniqueAlias) {
        result = CloneSelectWithClause((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.OperationExpression) {
        result = ModifyQuery((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.AppendNestedQueryTableName) {
        result = NormalizeSelectStatement((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.RightJoin) {
        result = ConvertRightJoins((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.MinimizeCriteria) {
        result = SimplifySelectStatement((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.ConstantColumn) {
        result = SimplifyAggregateColumns((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.FormulaAlias) {
        // Two steps: duplicate formulas are renamed first, and then any unaliased constant,
        // operation or subquery column receives a generated alias.
        result = RenameDuplicateFormulas((SqlQueryStatement)result);
        result = NormalizeSelectColumns((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.NestedJoin) {
        result = FlattenNestedJoinTables((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.Distinct) {
        result = RewriteSelect((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.Count_Distinct) {
        result = RewriteCountDistinct((SqlQueryStatement)result);
      } else if (option == NormalizationOptions.PredictTrue) {
        result = NormalizeCriteria((SqlQueryStatement)result);
      }
      return result;
    }

    /// <summary>
    /// Edits the column collections in place and returns the same statement object. For a union it
    /// recurses into both sides, so nested unions are handled at any depth.
    /// </summary>
    private static SqlStatement NormalizeSelectColumns(SqlQueryStatement statement) {
      if (statement is SqlSelectStatement) {
        SqlSelectStatement select = (SqlSelectStatement)statement;
        RebuildAliasedColumns(select.GetColumns());
      } else if (statement is SqlSelectUnionStatement) {
        SqlSelectUnionStatement union = (SqlSelectUnionStatement)statement;
        NormalizeSelectColumns(union.GetLeft());
        NormalizeSelectColumns(union.GetRight());
      }
      return statement;
    }

    /// <summary>
    /// A single counter is shared by the three column kinds and advances only when an alias is
    /// generated. For example, with [unaliased constant, general column, unaliased operation,
    /// aliased subquery], the constant uses 0 and the operation uses 1. The general and aliased
    /// columns use no number. Columns are replaced with new objects that keep the same expression
    /// rather than being changed.
    /// </summary>
    public static void RebuildAliasedColumns(SqlCollection<SqlColumn> columns) {
      int counter = 0;
      for (int k = 0; k < columns.Size(); k++) {
        SqlColumn column = columns.Get(k);
        if (column is SqlConstantColumn) {
          if (column.GetAlias() == null) {
            string alias = ColumnVisitor.ConcatToString<object, object>("Column", counter++, 385, 461);
            SqlConstantColumn constant = (SqlConstantColumn)column;
            columns.Set(k, new SqlConstantColumn(alias, (SqlValueExpression)constant.GetExpr()));
          }
        } else if (column is SqlOperationColumn) {
          if (column.GetAlias() == null) {
            string alias = ColumnVisitor.ConcatToString<object, object>("Column", counter++, 546, 622);
            SqlOperationColumn operation = (SqlOperationColumn)column;
            columns.Set(k, new SqlOperationColumn(alias, (SqlOperationExpression)operation.GetExpr()));
          }
        } else if (column is SqlSubQueryColumn) {
          if (column.GetAlias() == null) {
            string alias = ColumnVisitor.ConcatToString<object, object>("Column", counter++, 938, 998);
            SqlSubQueryColumn subQuery = (SqlSubQueryColumn)column;
            columns.Set(k, new SqlSubQueryColumn(alias, (SqlSubQueryExpression)subQuery.GetExpr()));
          }
        }
      }
    }

    /// <summary>
    /// Gives a new alias to general (non-wildcard) and formula columns whose alias matches another
    /// column from the same table. The new alias combines the old alias with the number of matches.
    /// </summary>
    private static void QualifyDuplicateAliases(SqlCollection<SqlColumn> columns, SqlTable table) {
      // A null collection is a no-op.
      if (columns == null) {
        return;
      }
      // The walk goes from the end, so later columns are renamed before earlier ones are compared.
      // Earlier columns are therefore compared against already renamed aliases. With three columns
      // aliased alike on one table, index 2 finds 2 matches and is renamed first.
      for (int k = columns.Size() - 1; k >= 0; k--) {
        SqlColumn column = columns.Get(k);
        // Wildcards and other column kinds are never renamed, but they still count as matches when
        // their alias and table agree.
        bool candidate = (column is SqlGeneralColumn && !(column is SqlWildcardColumn)) || column is SqlFormulaColumn;
        if (!candidate) {
          continue;
        }
        string alias = column.GetAlias();
        int duplicates = 0;
        if (alias != null) {
          for (int s = 0; s < columns.Size(); s++) {
            if (s == k) {
              continue;
            }
            SqlColumn other = columns.Get(s);
            // Columns without an alias never count as duplicates.
            if (other.GetAlias() == null) {
              continue;
            }
            bool sameTable = false;
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(alias, other.GetAlias(), 743, 666)) {
              // Table aliases are compared without regard to case. When only one side has its own
              // table, the table parameter stands in for the other side, and two columns with no
              // table count as the same table.
              if (other.GetTable() != null && column.GetTable() != null) {
                sameTable = ByteConverter.EqualsOrdinalIgnoreCase(other.GetTable().GetAlias(), column.GetTable().GetAlias());
              } else if (other.GetTable() != null) {
                sameTable = ByteConverter.EqualsOrdinalIgnoreCase(other.GetTable().GetAlias(), table.GetAlias());
              } else if (column.GetTable() != null) {
                sameTable = ByteConverter.EqualsOrdinalIgnoreCase(column.GetTable().GetAlias(), table.GetAlias());
              } else {
                sameTable = true;
              }
            }
            if (sameTable) {
              duplicates++;
            }
          }
        }
        if (duplicates > 0) {
          string newAlias = ColumnVisitor.ConcatToString<object, object>(alias, duplicates, 434, 510);
          if (column is SqlGeneralColumn) {
            // The rebuilt column keeps its table, name and value expression. Only the alias
            // changes.
            column = new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), newAlias, column.GetValueExpr());
          } else if (column is SqlFormulaColumn) {
            SqlFormulaColumn formula = (SqlFormulaColumn)column;
            // Formula columns keep their name, parameters and over clause.
            column = new SqlFormulaColumn(formula.GetColumnName(), newAlias, formula.GetParameters(), formula.GetOverClause());
          }
          columns.Set(k, column);
        }
      }
    }

    /// <summary>
    /// Recursively collects the leaf columns an expression depends on, passing them through
    /// ResolveColumn against columns. Criteria and conditions contribute both sides, and a NOT
    /// contributes its inner condition. Expression kinds not listed yield an empty collection.
    /// </summary>
    public static SqlCollection<SqlColumn> FlattenReferencedColumns(SqlExpression expression, SqlCollection<SqlColumn> columns, IFunctionResolver resolver, string source) {
      SqlCollection<SqlColumn> result = new SqlCollection<SqlColumn>();
      if (expression is SqlFormulaColumn) {
        SqlFormulaColumn formula = (SqlFormulaColumn)expression;
        if (!resolver.IsServerSideFunction(source, formula.GetColumnName())) {
          foreach (SqlExpression parameter in formula.GetParameters()) {
            if (parameter is SqlGeneralColumn) {
              result.Add(ResolveColumn((SqlColumn)parameter, columns));
            } else if (parameter is SqlConstantColumn) {
              // Constants are added as they are, without resolution.
              result.Add((SqlColumn)parameter);
            } else if (parameter is SqlOperationColumn || parameter is SqlFormulaColumn) {
              foreach (SqlColumn column in FlattenReferencedColumns(parameter, columns, resolver, source)) {
                result.Add(ResolveColumn(column, columns));
              }
            } else if (parameter is SqlOperationExpression) {
              // A bare operation expression is wrapped in an unaliased operation column so the
              // operation-column branch can walk its operands.
              SqlOperationColumn operationColumn = new SqlOperationColumn((string)null, (SqlOperationExpression)parameter);
              foreach (SqlColumn column in FlattenReferencedColumns(operationColumn, columns, resolver, source)) {
                result.Add(ResolveColumn(column, columns));
              }
            } else {
              // Any other parameter kind recurses. If that kind has no branch, it contributes
              // nothing.
              foreach (SqlColumn column in FlattenReferencedColumns(parameter, columns, resolver, source)) {
                result.Add(ResolveColumn(column, columns));
              }
            }
          }
        } else {
          result.Add(formula);
        }
      } else if (expression is SqlOperationColumn) {
        SqlOperationExpression operation = (SqlOperationExpression)((SqlOperationColumn)expression).GetExpr();
        // Only operands that are themselves columns are visited. Any other operand contributes no
        // columns.
        if (operation.GetLeft() is SqlColumn) {
          foreach (SqlColumn column in FlattenReferencedColumns((SqlColumn)operation.GetLeft(), columns, resolver, source)) {
            result.Add(column);
          }
        }
        if (operation.GetRight() is SqlColumn) {
          foreach (SqlColumn column in FlattenReferencedColumns((SqlColumn)operation.GetRight(), columns, resolver, source)) {
            result.Add(ResolveColumn(column, columns));
          }
        }
      } else if (expression is SqlGeneralColumn) {
        result.Add(ResolveColumn((SqlGeneralColumn)expression, columns));
      } else if (expression is SqlCriteria) {
        SqlCriteria criteria = (SqlCriteria)expression;
        foreach (SqlColumn column in FlattenReferencedColumns(criteria.GetLeft(), columns, resolver, source)) {
          result.Add(ResolveColumn(column, columns));
        }
        foreach (SqlColumn column in FlattenReferencedColumns(criteria.GetRight(), columns, resolver, source)) {
          result.Add(ResolveColumn(column, columns));
        }
      } else if (expression is SqlCondition) {
        SqlCondition condition = (SqlCondition)expression;
        foreach (SqlColumn column in FlattenReferencedColumns(condition.GetLeft(), columns, resolver, source)) {
          result.Add(ResolveColumn(column, columns));
        }
        foreach (SqlColumn column in FlattenReferencedColumns(condition.GetRight(), columns, resolver, source)) {
          result.Add(ResolveColumn(column, columns));
        }
      } else if (expression is SqlConditionNot) {
        SqlConditionNot conditionNot = (SqlConditionNot)expression;
        foreach (SqlColumn column in FlattenReferencedColumns(conditionNot.GetCondition(), columns, resolver, source)) {
          result.Add(ResolveColumn(column, columns));
        }
      }
      return result;
    }
  }
}
