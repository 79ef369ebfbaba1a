using System;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Rewrites a parsed statement in place. Modify walks each clause of the statement (and of its
	/// sub-queries) and puts back what the Visit methods return; a subclass overrides the Visit
	/// of the nodes it changes, reading the clause being walked in _clause and the statement in
	/// _statement. The default Visit methods walk into a node's parts and rebuild the node only
	/// where a part was replaced.
	/// </summary>
	public abstract partial class SqlModifier
	{
		public enum CLAUSE_TYPE
		{
			COLUMNS,
			TABLE,
			CRITERIA,
			GROUPBY,
			HAVING,
			ORDERBY
		}

		protected CLAUSE_TYPE _clause;
		protected SqlStatement _statement;
		// The separator and the length limit a modifier that rewrites names works with.
		protected string s;
		protected int H;
		// The tables a renaming modifier changed (by name), whether it is inside a column it
		// rewrites, and whether shortened column names keep their vowels.
		protected global::Asn1Codec.TypedHashtable<string, SqlTable> O;
		protected bool Y;
		protected bool X;
		// The state other modifiers keep here: translated column names (q) and whether names lose
		// their vowels (dgj), the configured pseudo functions (f), the parameter names in use (dgi)
		// and the parameters a parameterizing modifier adds (J).
		protected global::Asn1Codec.TypedHashtable<string, string> q;
		protected bool dgj;
		protected string[] f;
		protected global::Asn1Codec.TypedList<string> dgi;
		protected QueryParameterCollection J;
		// A table-renaming modifier's name flags (dgk) and default catalog (P).
		protected int dgk;
		protected string P;
		// The function resolver a column-rewriting modifier asks which functions the server runs.
		protected IFunctionResolver i;
		private bool _changed;

		protected SqlModifier()
		{
		}

		/// <summary>
		/// Rewrites the parser's statement; true where anything was replaced.
		/// </summary>
		public bool Modify(SqlParser parser)
		{
			_changed = false;
			if (parser != null && parser.GetStatement() != null)
			{
				ModifyStatement(parser.GetStatement());
			}
			return _changed;
		}

		private void ModifyStatement(SqlStatement statement)
		{
			SqlStatement outer = _statement;
			CLAUSE_TYPE outerClause = _clause;
			_statement = statement;
			try
			{
				SqlSelectUnionStatement union = statement as SqlSelectUnionStatement;
				if (union != null)
				{
					ModifyStatement(union.GetLeft());
					if (union.GetRight() != null)
					{
						ModifyStatement(union.GetRight());
					}
					_statement = statement;
					ModifyOrderBy(union);
					return;
				}
				if (statement.GetWithClause() != null)
				{
					foreach (SqlTable cte in statement.GetWithClause())
					{
						ModifyStatement(cte.GetQuery());
					}
					_statement = statement;
				}
				_clause = CLAUSE_TYPE.COLUMNS;
				SqlCollection<SqlColumn> columns = statement.GetColumns();
				if (!VisitList(columns))
				for (int i = 0; i < columns.Size(); i++)
				{
					columns.Set(i, Replace(columns.Get(i), Visit(columns.Get(i))));
				}
				_clause = CLAUSE_TYPE.TABLE;
				SqlCollection<SqlTable> tables = statement.GetTables();
				for (int i = 0; i < tables.Size(); i++)
				{
					tables.Set(i, Replace(tables.Get(i), VisitTableTree(tables.Get(i))));
				}
				SqlUpdateStatement update = statement as SqlUpdateStatement;
				if (update != null && update.GetFromClause() != null)
				{
					update.SetFromClause(Replace(update.GetFromClause(), VisitTableTree(update.GetFromClause())));
				}
				_clause = CLAUSE_TYPE.CRITERIA;
				if (statement.GetCriteria() != null)
				{
					statement.SetCriteria(Replace(statement.GetCriteria(), Visit(statement.GetCriteria())));
				}
				SqlSelectStatement select = statement as SqlSelectStatement;
				if (select != null)
				{
					_clause = CLAUSE_TYPE.GROUPBY;
					SqlCollection<SqlExpression> groupBy = select.GetGroupBy();
					if (!VisitList(groupBy))
					for (int i = 0; i < groupBy.Size(); i++)
					{
						groupBy.Set(i, Replace(groupBy.Get(i), Visit(groupBy.Get(i))));
					}
					_clause = CLAUSE_TYPE.HAVING;
					if (select.GetHavingClause() != null)
					{
						select.SetHavingClause(Replace(select.GetHavingClause(), Visit(select.GetHavingClause())));
					}
					ModifyOrderBy(select);
				}
				SqlXsertStatement insert = statement as SqlXsertStatement;
				if (insert != null && insert.GetSelect() != null)
				{
					ModifyStatement(insert.GetSelect());
				}
				SqlCreateTableStatement create = statement as SqlCreateTableStatement;
				if (create != null)
				{
					ModifyDefinitions(create.GetColumnDefinitions());
				}
				SqlAlterTableStatement alter = statement as SqlAlterTableStatement;
				AlterTableAction action = alter == null ? null : alter.GetAlterTableAction() as AlterTableAction;
				if (action != null)
				{
					ModifyDefinitions(action.GetColumnDefinitions());
				}
			}
			finally
			{
				_statement = outer;
				_clause = outerClause;
			}
		}

		private void ModifyOrderBy(SqlQueryStatement query)
		{
			_clause = CLAUSE_TYPE.ORDERBY;
			SqlCollection<SqlOrderSpec> orderBy = query.GetOrderBy();
			if (!VisitList(orderBy))
			for (int i = 0; i < orderBy.Size(); i++)
			{
				orderBy.Set(i, Replace(orderBy.Get(i), Visit(orderBy.Get(i))));
			}
		}

		private void ModifyDefinitions(SqlCollection<SqlColumnDefinition> definitions)
		{
			for (int i = 0; i < definitions.Size(); i++)
			{
				definitions.Set(i, Replace(definitions.Get(i), Visit(definitions.Get(i))));
			}
		}

		/// <summary>
		/// Puts a clause's list (select list, GROUP BY, ORDER BY) through Visit of the whole list;
		/// true where that gave another list, whose items then stand in place of the old ones and
		/// are not visited again one by one.
		/// </summary>
		private bool VisitList<V>(SqlCollection<V> items)
		{
			SqlCollection<V> visited = Visit(items);
			if (ReferenceEquals(visited, items))
			{
				return false;
			}
			items.Clear();
			items.AddAll(visited);
			_changed = true;
			return true;
		}

		/// <summary>
		/// A clause's whole list; the default keeps it, and its items are visited one by one.
		/// </summary>
		protected virtual SqlCollection<V> Visit<V>(SqlCollection<V> items)
		{
			return items;
		}

		private T Replace<T>(T before, T after) where T : class
		{
			if (!ReferenceEquals(before, after))
			{
				_changed = true;
			}
			return after;
		}

		/// <summary>
		/// Visits a table, then the tables joined to it (with their ON conditions), rebuilding
		/// each table whose join changed.
		/// </summary>
		private SqlTable VisitTableTree(SqlTable table)
		{
			if (table.IsNestedQueryTable())
			{
				ModifyStatement(table.GetQuery());
			}
			SqlTable nested = table.IsNestedJoinTable() ? VisitTableTree(table.GetNestedJoin()) : null;
			SqlJoin join = table.GetJoin();
			SqlJoin newJoin = join;
			if (join != null)
			{
				SqlTable joined = VisitTableTree(join.GetTable());
				CLAUSE_TYPE clause = _clause;
				_clause = CLAUSE_TYPE.CRITERIA;
				SqlConditionNode condition = join.GetCondition() == null ? null : Visit(join.GetCondition());
				_clause = clause;
				if (!ReferenceEquals(joined, join.GetTable()) || !ReferenceEquals(condition, join.GetCondition()))
				{
					newJoin = new SqlJoin(join.GetJoinType(), joined, condition, join.IsEach(), join.HasOuter());
				}
			}
			SqlTable result = table;
			if (!ReferenceEquals(newJoin, join) || !ReferenceEquals(nested, table.GetNestedJoin()))
			{
				result = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), table.HasAlias() ? table.GetAlias() : null, newJoin, nested, table.GetQuery(), table.GetTableValueFunction());
				_changed = true;
			}
			return Visit(result);
		}

		protected virtual SqlColumnDefinition Visit(SqlColumnDefinition definition)
		{
			return definition;
		}

		protected virtual SqlTable Visit(SqlTable table)
		{
			return table;
		}

		/// <summary>
		/// Walks a function's parameters; other columns are kept.
		/// </summary>
		protected virtual SqlColumn Visit(SqlColumn column)
		{
			SqlFormulaColumn formula = column as SqlFormulaColumn;
			if (formula != null)
			{
				SqlCollection<SqlExpression> parameters = formula.GetParameters();
				for (int i = 0; i < parameters.Size(); i++)
				{
					parameters.Set(i, Replace(parameters.Get(i), Visit(parameters.Get(i))));
				}
			}
			else if (column is SqlSubQueryColumn)
			{
				ModifyStatement(((SqlSubQueryExpression) column.GetExpr()).GetQuery());
			}
			else if (column is SqlOperationColumn)
			{
				SqlExpression expr = Visit(column.GetExpr());
				if (!ReferenceEquals(expr, column.GetExpr()) && expr is SqlOperationExpression)
				{
					return new SqlOperationColumn(column.GetAlias(), (SqlOperationExpression) expr);
				}
			}
			return column;
		}

		protected virtual SqlConditionNode Visit(SqlConditionNode node)
		{
			SqlCondition condition = node as SqlCondition;
			if (condition != null)
			{
				SqlExpression left = Visit(condition.GetLeft());
				SqlExpression right = Visit(condition.GetRight());
				if (!ReferenceEquals(left, condition.GetLeft()) || !ReferenceEquals(right, condition.GetRight()))
				{
					return new SqlCondition(left, condition.GetLogicOp(), right);
				}
				return node;
			}
			SqlConditionNot not = node as SqlConditionNot;
			if (not != null)
			{
				SqlExpression inner = Visit(not.GetCondition());
				return ReferenceEquals(inner, not.GetCondition()) ? node : new SqlConditionNot(inner);
			}
			SqlCriteria criteria = node as SqlCriteria;
			if (criteria != null)
			{
				SqlExpression left = criteria.GetLeft() == null ? null : Visit(criteria.GetLeft());
				SqlExpression right = criteria.GetRight() == null ? null : Visit(criteria.GetRight());
				if (!ReferenceEquals(left, criteria.GetLeft()) || !ReferenceEquals(right, criteria.GetRight()))
				{
					return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, criteria.GetEscape());
				}
				return node;
			}
			if (node is SqlConditionExists)
			{
				ModifyStatement(((SqlConditionExists) node).GetSubQuery());
			}
			else if (node is SqlConditionInSelect)
			{
				ModifyStatement(((SqlConditionInSelect) node).GetRightQuery());
			}
			return node;
		}

		protected virtual SqlOrderSpec Visit(SqlOrderSpec spec)
		{
			SqlExpression expr = Visit(spec.GetExpr());
			return ReferenceEquals(expr, spec.GetExpr()) ? spec : new SqlOrderSpec(expr, spec.GetOrder(), spec.IsNullsFirst(), spec.HasNulls());
		}

		/// <summary>
		/// Sends columns and conditions to their Visit and walks into operations, lists and
		/// sub-queries.
		/// </summary>
		protected virtual SqlExpression Visit(SqlExpression expr)
		{
			if (expr is SqlColumn)
			{
				return Visit((SqlColumn) expr);
			}
			if (expr is SqlConditionNode)
			{
				return Visit((SqlConditionNode) expr);
			}
			SqlOperationExpression operation = expr as SqlOperationExpression;
			if (operation != null)
			{
				SqlExpression left = Visit(operation.GetLeft());
				SqlExpression right = Visit(operation.GetRight());
				if (!ReferenceEquals(left, operation.GetLeft()) || !ReferenceEquals(right, operation.GetRight()))
				{
					return new SqlOperationExpression(operation.GetOperator(), left, right);
				}
				return expr;
			}
			SqlExpressionList list = expr as SqlExpressionList;
			if (list != null)
			{
				SqlExpression[] items = list.GetExprList();
				for (int i = 0; i < items.Length; i++)
				{
					items[i] = Replace(items[i], Visit(items[i]));
				}
				return expr;
			}
			if (expr is SqlSubQueryExpression)
			{
				ModifyStatement(((SqlSubQueryExpression) expr).GetQuery());
			}
			return expr;
		}
	}
}
