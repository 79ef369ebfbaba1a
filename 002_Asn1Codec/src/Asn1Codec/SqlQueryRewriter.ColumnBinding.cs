using EvdeFen.Sql;

namespace Asn1Codec {
	public sealed partial class SqlQueryRewriter {
		/// <summary>
		/// Binds each unqualified column of the select list to its table in tables; the list given
		/// is not changed.
		/// </summary>
		static SqlCollection<SqlColumn> RemapColumns(SqlCollection<SqlColumn> columns, SqlCollection<SqlTable> tables) {
			SqlCollection<SqlColumn> result = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in columns) {
				result.Add(RebindColumn(tables, column));
			}
			return result;
		}

		/// <summary>
		/// A missing condition stays missing; otherwise its unqualified columns are bound to tables.
		/// </summary>
		static SqlConditionNode RemapCondition(SqlConditionNode condition, SqlCollection<SqlTable> tables) {
			if (condition == null) {
				return null;
			}
			return RebindCondition(tables, condition);
		}

		static SqlCollection<SqlExpression> RemapExpressions(SqlCollection<SqlExpression> expressions, SqlCollection<SqlTable> tables) {
			if (expressions == null) {
				return null;
			}
			return RewriteGroupBy(expressions, tables);
		}

		static SqlCollection<SqlOrderSpec> RemapOrderSpecs(SqlCollection<SqlOrderSpec> orderBy, SqlCollection<SqlTable> tables) {
			if (orderBy == null) {
				return null;
			}
			return RewriteOrderBy(orderBy, tables);
		}

		/// <summary>
		/// Rebuilds the join chain of table with every join condition bound to tables. A table
		/// without joins is returned as it is.
		/// </summary>
		static SqlTable RewriteTableJoins(SqlTable table, SqlCollection<SqlTable> tables) {
			if (table == null || !table.HasJoin()) {
				return table;
			}
			SqlJoin join = table.GetJoin();
			SqlTable joined = RewriteTableJoins(join.GetTable(), tables);
			SqlJoin rebound = RewriteJoinCondition(new SqlJoin(join.GetJoinType(), joined, join.GetCondition(), join.IsEach(), join.HasOuter()), tables);
			return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.GetAlias(), rebound, table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
		}

		/// <summary>
		/// Rewrites an expression of the outer query so that it reads the nested query's columns
		/// instead of the nested table's.
		/// </summary>
		static SqlExpression RetargetExpression(SqlExpression expression, SqlTable table) {
			if (expression == null) {
				return null;
			}
			ColumnRewriter rewriter = new ColumnRewriter(table);
			rewriter.TryRewrite(expression);
			return rewriter.GetRewritten();
		}

		/// <summary>
		/// Re-qualifies an expression of the nested query from its own table's alias to the alias
		/// the nested query has in the outer query.
		/// </summary>
		static SqlExpression RealiasExpression(SqlExpression expression, SqlTable innerTable, SqlTable table) {
			if (expression == null) {
				return null;
			}
			TableAliasRewriter rewriter = new TableAliasRewriter(new SqlTable(innerTable.GetAlias(), table.GetAlias()));
			rewriter.TryRewrite(expression);
			return rewriter.GetRewritten();
		}

		/// <summary>
		/// Merges the nested query of table, the FROM table of query, into query: the inner table
		/// takes the nested query's alias, so the outer references stay valid, and the inner
		/// columns and clauses are re-qualified to it; the outer columns and conditions are mapped
		/// onto the inner query's columns, and each clause the outer query lacks is taken from the
		/// inner one. CanMergeQueries has decided that this is possible.
		/// </summary>
		static SqlQueryStatement RewriteSelectOverQuery(SqlSelectStatement query, SqlTable table) {
			SqlQueryStatement inner = table.GetQuery();
			SqlTable innerTable = inner.GetTable();

			SqlQueryStatement innerCopy = (SqlQueryStatement)inner.Clone();
			innerCopy.SetColumns(RebindColumns(table));
			SqlTable curTable = new SqlTable(innerCopy, table.GetName(), table.GetAlias());

			SqlCollection<SqlColumn> columns = RetargetColumns(query.GetColumns(), curTable);
			SqlConditionNode criteria = AndClonedCondition((SqlConditionNode)RealiasExpression(inner.GetCriteria(), innerTable, table), (SqlConditionNode)RetargetExpression(query.GetCriteria(), curTable));

			SqlJoin join = table.GetJoin();
			if (join != null) {
				join = new SqlJoin(join.GetJoinType(), join.GetTable(), (SqlConditionNode)RetargetExpression(join.GetCondition(), curTable), join.IsEach(), join.HasOuter());
			}
			SqlTable from = new SqlTable(innerTable.GetCatalog(), innerTable.GetSchema(), innerTable.GetName(), table.GetAlias(), join ?? innerTable.GetJoin(), innerTable.GetNestedJoin(), innerTable.GetQuery(), innerTable.GetTableValueFunction());

			SqlCollection<SqlExpression> groupBy = new SqlCollection<SqlExpression>();
			if (query.GetGroupBy().Size() > 0) {
				foreach (SqlExpression expression in query.GetGroupBy()) {
					groupBy.Add(RetargetExpression(expression, curTable));
				}
			} else {
				foreach (SqlExpression expression in inner.GetGroupBy()) {
					groupBy.Add(RealiasExpression(expression, innerTable, table));
				}
			}
			SqlConditionNode having = null;
			if (query.GetHavingClause() != null) {
				having = (SqlConditionNode)RetargetExpression(query.GetHavingClause(), curTable);
			} else if (inner is SqlSelectStatement) {
				having = (SqlConditionNode)RealiasExpression(((SqlSelectStatement)inner).GetHavingClause(), innerTable, table);
			}
			SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();
			if (query.GetOrderBy().Size() > 0) {
				foreach (SqlOrderSpec spec in query.GetOrderBy()) {
					orderBy.Add(new SqlOrderSpec(RetargetExpression(spec.GetExpr(), curTable), spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls()));
				}
			} else {
				foreach (SqlOrderSpec spec in inner.GetOrderBy()) {
					orderBy.Add(new SqlOrderSpec(RealiasExpression(spec.GetExpr(), innerTable, table), spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls()));
				}
			}
			SqlExpression limitExpr = (query.GetLimitExpr() ?? inner.GetLimitExpr());
			SqlExpression offsetExpr = (query.GetOffsetExpr() ?? inner.GetOffsetExpr());

			SqlSelectStatement result = new SqlSelectStatement(columns, having, criteria, orderBy, groupBy, query.GetEachGroupBy(), from, query.GetParameterList(), query.GetFromLast(), limitExpr, offsetExpr, query.IsDistinct(), query.GetDialectProcessor());
			result.SetWithClause(query.GetWithClause());
			return result;
		}

		/// <summary>
		/// Replaces the nested query joined to firstTables[0] by its own table: the outer columns
		/// that read the joined query are mapped onto its columns, and its criteria move into the
		/// join condition. firstTables[0] is set to the rebuilt first table.
		/// </summary>
		static SqlQueryStatement NormalizeJoinedTables(SqlSelectStatement select, SqlTable[] firstTables) {
			SqlTable first = firstTables[0];
			SqlJoin join = first.GetJoin();
			SqlTable joined = join.GetTable();
			SqlQueryStatement inner = joined.GetQuery();
			SqlTable innerTable = inner.GetTable();

			// The inner columns and criteria are re-qualified from the inner table's alias to the
			// joined query's alias, which the inner table takes in the rebuilt join.
			SqlQueryStatement innerCopy = (SqlQueryStatement)inner.Clone();
			innerCopy.SetColumns(RebindColumns(joined));
			SqlTable curTable = new SqlTable(innerCopy, joined.GetName(), joined.GetAlias());
			SqlCollection<SqlColumn> columns = RetargetColumns(select.GetColumns(), curTable);

			SqlConditionNode innerCriteria = (SqlConditionNode)RealiasExpression(inner.GetCriteria(), innerTable, joined);
			SqlConditionNode condition = AndConditions(join.GetCondition(), innerCriteria);

			SqlTable newJoined = new SqlTable(innerTable.GetCatalog(), innerTable.GetSchema(), innerTable.GetName(), joined.GetAlias(), joined.GetJoin(), innerTable.GetNestedJoin(), null, innerTable.GetTableValueFunction());
			SqlTable newFirst = new SqlTable(first.GetCatalog(), first.GetSchema(), first.GetName(), first.GetAlias(), new SqlJoin(join.GetJoinType(), newJoined, condition, join.IsEach(), join.HasOuter()), first.GetNestedJoin(), first.GetQuery(), first.GetTableValueFunction());
			firstTables[0] = newFirst;

			SqlSelectStatement result = new SqlSelectStatement(columns, select.GetHavingClause(), select.GetCriteria(), select.GetOrderBy(), select.GetGroupBy(), select.GetEachGroupBy(), newFirst, select.GetParameterList(), select.GetFromLast(), select.GetLimitExpr(), select.GetOffsetExpr(), select.IsDistinct(), select.GetDialectProcessor());
			result.SetWithClause(select.GetWithClause());
			return result;
		}

		/// <summary>
		/// Rebuilds a condition used as a formula parameter with its columns resolved against the
		/// select list cs. The same node comes back when nothing was rebound, since callers compare
		/// by reference.
		/// </summary>
		static SqlExpression BindCondition(SqlConditionNode condition, SqlCollection<SqlColumn> cs) {
			if (condition is SqlCondition) {
				SqlCondition logical = (SqlCondition)condition;
				SqlExpression left = BindOperand(logical.GetLeft(), cs);
				SqlExpression right = BindOperand(logical.GetRight(), cs);
				if ((object)left != (object)logical.GetLeft() || (object)right != (object)logical.GetRight()) {
					return new SqlCondition(left, logical.GetLogicOp(), right);
				}
			} else if (condition is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria)condition;
				SqlExpression left = BindOperand(criteria.GetLeft(), cs);
				SqlExpression right = BindOperand(criteria.GetRight(), cs);
				if ((object)left != (object)criteria.GetLeft() || (object)right != (object)criteria.GetRight()) {
					return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, criteria.GetEscape());
				}
			} else if (condition is SqlConditionNot) {
				SqlConditionNot not = (SqlConditionNot)condition;
				SqlExpression inner = BindOperand(not.GetCondition(), cs);
				if ((object)inner != (object)not.GetCondition()) {
					return new SqlConditionNot(inner);
				}
			}
			return condition;
		}

		static SqlExpression BindOperand(SqlExpression operand, SqlCollection<SqlColumn> cs) {
			if (operand is SqlColumn) {
				return ResolveColumn((SqlColumn)operand, cs);
			}
			if (operand is SqlConditionNode) {
				return BindCondition((SqlConditionNode)operand, cs);
			}
			return operand;
		}
	}
}
