/*
 * Recursively walks a SQL syntax tree to gather the general columns that a condition refers to.
 * CollectFromCondition creates one list and passes it down through the overloaded Explore methods
 * for conditions, expressions, columns, queries and tables. Each of these checks the node's
 * runtime type and recurses into its children. Node types that match no branch are skipped without
 * error.
 */
using System.CodeDom;
using System.CodeDom.Compiler;
using EvdeFen.Sql;

namespace SqlFunctions
{
	// Collects columns referenced in SQL syntax trees
	internal sealed class ColumnCollector
	{
		// Get columns referenced in a condition
		public static ExpressionList<SqlColumn> CollectFromCondition(SqlConditionNode cond)
		{
			// This single list is shared by every recursive call, and each Explore overload
			// appends to it directly.
			ExpressionList<SqlColumn> referenced_columns = new ExpressionList<SqlColumn>();
			Explore(referenced_columns, cond);
			return referenced_columns;
		}

		// Explore/adds column
		private static void Explore(ExpressionList<SqlColumn> columns, SqlColumn col)
		{
			// Formula columns contribute their parameters, while subquery and operation columns
			// contribute their inner expression. Only general columns are treated as leaves and
			// added to the result; any other column type is ignored.
			if (col is SqlFormulaColumn)
			{
                foreach (SqlExpression expr in ((SqlFormulaColumn)col).GetParameters())
				{
					Explore(columns, expr);
				}
			}
			else if (col is SqlSubQueryColumn || col is SqlOperationColumn)
			{
				Explore(columns, col.GetExpr());
			}
			else if (col is SqlGeneralColumn)
			{
				columns.Add(col);
			}
		}

		// Explore one tables
		private static void Explore(ExpressionList<SqlColumn> columns, SqlTable table)
		{
			// Explore on subquery table
			Explore(columns, table.GetQuery());

			// Explore on joined tables
			SqlJoin join = table.GetJoin();

			// The join condition, the joined table and the table-valued function are explored only
			// when a join exists. A table without a join contributes only its subquery.
			if (join != null)
			{
				Explore(columns, join.GetCondition());
				Explore(columns, join.GetTable());
				Explore(columns, table.GetTableValueFunction());
			}
		}

		// Explore one query
		private static void Explore(ExpressionList<SqlColumn> columns, SqlQueryStatement query)
		{
			// For a union, the left side is walked before the right. Nested unions recurse through
			// this same method.
			if (query is SqlSelectUnionStatement)
			{
				SqlSelectUnionStatement union = (SqlSelectUnionStatement)query;
				Explore(columns, union.GetLeft());
				Explore(columns, union.GetRight());
			}
			else if (query is SqlSelectStatement)
			{
				SqlSelectStatement select = (SqlSelectStatement)query;

                // Columns are collected in this order: select-list columns, then criteria, then
                // tables. The result list follows that order.
                foreach (SqlColumn col in select.GetColumns())
				{
					Explore(columns, col);
				}

				Explore(columns, select.GetCriteria());

                foreach (SqlTable table in select.GetTables())
				{
					Explore(columns, table);
				}
			}
		}

		// Explore one expression
		private static void Explore(ExpressionList<SqlColumn> columns, SqlExpression expr)
		{
            // The casts select the matching typed overload; an uncast SqlExpression argument would
            // resolve back to this method.
            if (expr is SqlColumn)
            {
                Explore(columns, (SqlColumn)expr);
            }
            else if (expr is SqlSubQueryExpression)
            {
                Explore(columns, ((SqlSubQueryExpression)expr).GetQuery());
            }
            else if (expr is SqlOperationExpression)
            {
                Explore(columns, ((SqlOperationExpression)expr).GetLeft());
                Explore(columns, ((SqlOperationExpression)expr).GetRight());
            }
             else if (expr is SqlConditionNode)
            {
                 Explore(columns, (SqlConditionNode)expr);
            }
            else if (expr is SqlExpressionList)
            {
                foreach (SqlExpression expression in ((SqlExpressionList)expr).GetExprList())
                {
                    Explore(columns, expression);
                }
            }
		}

		// Explore one condition
		private static void Explore(ExpressionList<SqlColumn> columns, SqlConditionNode cond)
		{
			if (cond is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)cond;
				Explore(columns, condition.GetLeft());
				Explore(columns, condition.GetRight());
			}
			else if (cond is SqlConditionNot)
			{
				SqlConditionNot not = (SqlConditionNot)cond;
				Explore(columns, not.GetCondition());

			}
			else if (cond is SqlConditionExists)
			{
				SqlConditionExists exists = (SqlConditionExists)cond;
				Explore(columns, exists.GetSubQuery());
			}
			else if (cond is SqlConditionInSelect)
			{
				SqlConditionInSelect _in = (SqlConditionInSelect)cond;
				Explore(columns, _in.GetLeft());
				SqlQueryStatement query = _in.GetRightQuery();

				// The right side of an IN-select may be null.
				if (query != null)
				{
					Explore(columns, query);
				}
			}
			else if (cond is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)cond;

				if (criteria.GetLeft() != null)
				{
					Explore(columns, criteria.GetLeft());

                    // When the custom operator is "PREDICT TRUE" (compared ignoring case), the
                    // right operand is skipped. When the left operand is null, the right is
                    // skipped as well.
                    if (!Utilities.EqualsIgnoreCase("PREDICT TRUE", criteria.GetCustomOp()))
                        Explore(columns, criteria.GetRight());
				}

				// The escape expression is explored whether or not the left operand is null.
				Explore(columns, criteria.GetEscape());
			}
		}
	}
}
