/*
 * Static helpers for query normalization that rebuild column lists and conditions when a column
 * has to point at a different table reference, check the shape of a query, and turn option flags
 * into a list. RetargetColumns rewrites columns against a nested-query table through
 * ColumnRewriter, and RetargetColumn moves columns onto matching join tables found by
 * FindTableForColumn. ContainsAggregation relies on the recursive IsAggregateExpression.
 * ThrowNormalizationNotSupported always ends in a throw. The only instance state shown is the
 * per-rewriter configuration object.
 */
using EvdeFen.Sql;

namespace Asn1Codec {
	public sealed partial class SqlQueryRewriter {
		#region Query Statement Normalization Methods

		/// <summary>
		/// Builds a new list with one entry per column of the table's nested query, in the same
		/// order. When that query has no joins, each column is passed through a TableAliasRewriter
		/// built from the inner table's alias and the outer table's alias. When the query has
		/// joins, the columns are copied unchanged.
		/// </summary>
		private static SqlCollection<SqlColumn> RebindColumns(SqlTable table) {
			SqlCollection<SqlColumn> newQualifiedColumns = new SqlCollection<SqlColumn>();
			SqlCollection<SqlColumn> columns = table.GetQuery().GetColumns();

			foreach (SqlColumn qualifiedColumn in columns) {
				ISqlElement qualifiedColumnExpr = qualifiedColumn;

				if (!table.GetQuery().IsJoinQuery()) {
					// A fresh rewriter is built for each column, so no rewrite state carries over
					// from one column to the next.
					SqlTable splitTable = new SqlTable(table.GetQuery().GetTable().GetAlias(), table.GetAlias());

					TableAliasRewriter splitRewriter = new TableAliasRewriter(splitTable);
					splitRewriter.TryRewrite(qualifiedColumn);

					// The rewritten result replaces the original only when it is also a
					// SqlExpression; otherwise the original column object is kept.
					ISqlElement splitQualifiedColumnExpr = (SqlColumn)splitRewriter.GetRewritten();

					if (splitQualifiedColumnExpr is SqlExpression) {
						qualifiedColumnExpr = (SqlColumn)(SqlExpression)splitQualifiedColumnExpr;
					}
				}

				newQualifiedColumns.Add((SqlColumn)qualifiedColumnExpr);
			}

			return newQualifiedColumns;
		}

		/// <summary>
		/// ANDs two optional conditions. If both are null the result is null. If only one is set,
		/// that same object is returned. If both are set, they become the two sides of a new
		/// SqlCondition. Neither input is cloned.
		/// </summary>
		private static SqlConditionNode AndConditions(SqlConditionNode tableCondition1, SqlConditionNode tableCondition2) {
			SqlExpression tableCondition = null;

			if (tableCondition1 != null && tableCondition2 != null) {
				tableCondition = new SqlCondition(tableCondition1, SqlLogicalOperator.And, tableCondition2);
			} else {
				if (tableCondition1 != null) {
					tableCondition = tableCondition1;
				} else {
					if (tableCondition2 != null) {
						tableCondition = tableCondition2;
					}
				}
			}

			// The "as" cast yields null rather than throwing when the combined expression is not a
			// SqlConditionNode.
			return tableCondition as SqlConditionNode;
		}

		/// <summary>
		/// Like AndConditions, except that when both conditions are set, the first one enters the
		/// new AND as a clone and the second one is used as is. When the second condition is null,
		/// the first is returned unchanged and uncloned.
		/// </summary>
		private static SqlConditionNode AndClonedCondition(SqlConditionNode queryCondition1, SqlConditionNode queryCondition2) {
			SqlExpression queryCondition = queryCondition1;

			if (queryCondition2 != null) {
				if (queryCondition1 != null) {
					queryCondition = new SqlCondition((SqlExpression)queryCondition1.Clone(), SqlLogicalOperator.And, queryCondition2);
				} else {
					queryCondition = queryCondition2;
				}
			}

			return queryCondition as SqlConditionNode;
		}

		/// <summary>
		/// Produces the column list that results when columns are seen through curTable. A column
		/// is rewritten when it is unqualified, or when its table alias matches curTable's alias as
		/// compared by StringUtil.rP on the StringUtil.RJ form of that alias. Any other column is
		/// copied as is. A rewritten wildcard can expand into several entries, so the output may be
		/// longer than the input.
		/// </summary>
		private static SqlCollection<SqlColumn> RetargetColumns(SqlCollection<SqlColumn> columns, SqlTable curTable) {
			SqlCollection<SqlColumn> newQualifiedColumns = new SqlCollection<SqlColumn>();

			for (int i = 0; i < columns.Size(); i++) {
				ISqlElement columnExpr = columns.Get(i);

				// columnSet is filled only on the rewrite paths, and addColumnSet records whether
				// one of them was taken.
				SqlCollection<SqlColumn> columnSet = new SqlCollection<SqlColumn>();
				bool addColumnSet = false;

				if (((SqlColumn)columnExpr).GetTable() != null) {
					var tableAlias = StringUtil.RJ(((SqlColumn)columnExpr).GetTable().GetAlias());

					// If the alias is being reused, need to use the current table reference
					if (StringUtil.rP(tableAlias, curTable.GetAlias())) {
						columnSet = curTable.GetQuery().GetColumns();
						addColumnSet = true;
					}
				} else {
					// If the table is not qualified (unqualified or constant columns), get all columns of the query
					columnSet = curTable.GetQuery().GetColumns();
					addColumnSet = true;
				}

				if (addColumnSet) {
					// A wildcard expands into one entry per column of curTable's query. For
					// example, t.* over a nested query with columns a, b and SUM(c) yields three
					// entries: a and b, each rewritten, and SUM(c) copied unchanged.
					if (columnExpr is SqlWildcardColumn) {
						foreach (var c in columnSet) {
							// Formula columns of the nested query are added directly, without
							// going through the rewriter.
							if (c is SqlFormulaColumn) {
								newQualifiedColumns.Add(c);
							} else {
								var aggColumns = new SqlCollection<SqlColumn>();
								aggColumns.Add(c);

								SqlTable fromTable;

								if (c.GetTable() != null) {
									fromTable = c.GetTable();
								} else {
									// An unqualified inner column borrows the name and alias of
									// the nested query's own table, copied into a new SqlTable.
									var queryTable = curTable.GetQuery().GetTable();
									fromTable = new SqlTable(queryTable.GetName(), queryTable.GetAlias());
								}

								// Builds a one-column SELECT over fromTable and wraps it in a
								// table named like curTable. Rewriting the wildcard against this
								// wrapper therefore yields just the entry for column c.
								var parentQuery = new SqlSelectStatement(aggColumns, null, null, new SqlCollection<SqlOrderSpec>(), new SqlCollection<SqlExpression>(), false, fromTable, new SqlCollection<SqlValueExpression>(), false, null, null, false, null);
								var parentTable = new SqlTable(null, null, curTable.GetName(), curTable.GetAlias(), null, null, parentQuery, null);

								ColumnRewriter columnQualifier = new ColumnRewriter(parentTable);

								columnQualifier.TryRewrite((SqlColumn)columnExpr);

								newQualifiedColumns.Add((SqlColumn)columnQualifier.GetRewritten());
							}
						}
					} else {
						// A non-wildcard column is rewritten once, directly against curTable.
						ColumnRewriter columnQualifier = new ColumnRewriter(curTable);

						columnQualifier.TryRewrite((SqlColumn)columnExpr);

						columnExpr = (SqlColumn)columnQualifier.GetRewritten();

						newQualifiedColumns.Add((SqlColumn)columnExpr);
					}
				} else {
					newQualifiedColumns.Add(columnExpr as SqlColumn);
				}
			}

			return newQualifiedColumns;
		}

		/// <summary>
		/// True only for a plain table that is not a nested query, not a nested join and has no
		/// join of its own.
		/// </summary>
		private static bool IsSimpleTable(SqlTable table) {
			return !table.IsNestedQueryTable() && !table.IsNestedJoinTable() && !table.HasJoin();
		}

		/// <summary>
		/// Moves a column onto the join table that FindTableForColumn picks from
		/// qualifiedJoinTables. A general column gets a new object only when the match differs from
		/// its current table; otherwise the original is returned. Formula columns are changed in
		/// place and the same object is returned. Operation columns are rebuilt with both operands
		/// retargeted. Any other kind of column comes back unchanged.
		/// </summary>
		private static SqlColumn RetargetColumn(SqlColumn column, SqlCollection<SqlTable> qualifiedJoinTables) {
			SqlExpression normalizedColumn = column;

			if (column is SqlGeneralColumn && column.GetTable() != null) {
				var columnTable = column.GetTable();

				// Look for a match
				ISqlElement splitQualifiedTable = FindTableForColumn(column, qualifiedJoinTables);

				if (splitQualifiedTable != null && (splitQualifiedTable as SqlTable) != columnTable) {
					var newQualifiedColumn = (SqlTable)splitQualifiedTable;

					if (column is SqlWildcardColumn) {
						normalizedColumn = new SqlWildcardColumn(newQualifiedColumn);
					} else {
						// Both branches target the same table; the alias is carried over only when
						// the source column has one.
						normalizedColumn = column.HasAlias() ? new SqlGeneralColumn(newQualifiedColumn, column.GetColumnName(), column.GetAlias()) : new SqlGeneralColumn(splitQualifiedTable as SqlTable, column.GetColumnName());
					}
				}
			} else if (column is SqlFormulaColumn) {
				// Each parameter that is a SqlGeneralColumn is replaced inside the existing
				// parameter collection, so callers that hold this formula column see the change.
				var formulaCol = (SqlFormulaColumn)column;

				for (int i = 0; i < formulaCol.GetParameters().Size(); i++) {
					var param = formulaCol.GetParameters().Get(i);

					if (param is SqlGeneralColumn) {
						param = RetargetColumn((SqlColumn)param, qualifiedJoinTables);
						formulaCol.GetParameters().Set(i, param);
					}
				}
			} else if (column is SqlOperationColumn) {
				// The GetExpr result is cast to SqlOperationExpression, and each operand that is a
				// SqlColumn is retargeted recursively; other operands pass through untouched.
				var operationCol = (SqlOperationColumn)column;
				var operationColExpr = (SqlOperationExpression)operationCol.GetExpr();
				var operationLeft = operationColExpr.GetLeft();
				var operationRight = operationColExpr.GetRight();
				
				if (operationLeft is SqlColumn) {
					operationLeft = RetargetColumn((SqlColumn)operationLeft, qualifiedJoinTables);
				}
				
				if (operationRight is SqlColumn) {
					operationRight = RetargetColumn((SqlColumn)operationRight, qualifiedJoinTables);
				}
				
				// The rebuilt column keeps the original alias and operator, so only the operands
				// differ.
				normalizedColumn = new SqlOperationColumn(operationCol.GetAlias(), new SqlOperationExpression(operationColExpr.GetOperator(), operationLeft, operationRight));
			}

			return normalizedColumn as SqlColumn;
		}

		/// <summary>
		/// False when the SELECT list is empty or the FROM table is null; true only when both are
		/// present.
		/// </summary>
		private static bool HasColumnsAndTable(SqlStatement query) {
			bool hasQueryFollowingFrom = true;
			bool hasQueryFollowingFormResult;

			if (query.GetColumns().Size() == 0) {     // SELECT not followed by any expression
				hasQueryFollowingFrom = false;
			}

			if (query.GetTable() == null) {     // FROM not followed by any expression
				hasQueryFollowingFrom = false;
			}

			hasQueryFollowingFormResult = hasQueryFollowingFrom;

			return hasQueryFollowingFormResult;
		}

		/// <summary>
		/// Null-tolerant: a null query counts as having no joins.
		/// </summary>
		private static bool HasJoins2(SqlQueryStatement query) {
			int isJoinQueryResult = query != null && query.GetJoins().Size() > 0 ? 1 : 0;

			return isJoinQueryResult != 0;
		}

		/// <summary>
		/// Stops at the first aggregate column found; an empty list gives false.
		/// </summary>
		private static bool ContainsAggregation(SqlCollection<SqlColumn> columns) {
			bool foundAggregation = false;
			bool foundAggregationResult;

			foreach (var columnExpr in columns) {
				var column = columnExpr;

				bool containsAggregation = IsAggregateExpression(column);

				if (containsAggregation) {
					foundAggregation = true;

					break;
				}
			}

			foundAggregationResult = foundAggregation;
			
			return foundAggregationResult;
		}

		/// <summary>
		/// Only formula columns can count as aggregates here, so any other expression returns
		/// false. A known aggregate function counts unless it has exactly one parameter and that
		/// parameter is a SqlValueExpression. A call with no parameters does count. Any other
		/// formula counts when any parameter does, checked recursively; for example, ROUND(SUM(x))
		/// is true through its SUM(x) argument.
		/// </summary>
		protected internal static bool IsAggregateExpression(SqlExpression column) {
			bool containsAgg = false;
			SqlCollection<SqlExpression> formulaParams;
			bool isKnownAgg;
			bool containsAggregationResult;

			if (column is SqlFormulaColumn) {
				var formulaColumn = (SqlFormulaColumn)column;

				formulaParams = formulaColumn.GetParameters();

				isKnownAgg = SqlUtilities.IsKnownAggragation(formulaColumn.GetColumnName());			

				if (isKnownAgg) {
					bool containsSingleValuedExpression = false;

					// A single value-expression argument makes an aggregate call not count, for
					// example an aggregate applied to one value expression.
					if (1 == formulaParams.Size() && formulaParams.Get(0) is SqlValueExpression) {
						containsSingleValuedExpression = true;
					}

					if (!containsSingleValuedExpression) {
						containsAgg = true;
					}
				} else {
					foreach (var param in formulaParams) {
						bool containsAggregation = IsAggregateExpression(param);

						if (containsAggregation) {
							containsAgg = true;

							break;
						}
					}
				}
			}

			containsAggregationResult = containsAgg;

			return containsAggregationResult;
		}

		/// <summary>
		/// Never returns normally. The query is rendered to SQL text for the message, using a
		/// builder created from the query's dialect processor when that processor is a Dialect, and
		/// the default builder otherwise.
		/// </summary>
		private static void ThrowNormalizationNotSupported(string method, SqlStatement query) {
			Dialect dialect = query.GetDialectProcessor() as Dialect;
			SqlBuilder builder;

			if (null != dialect) {
				builder = SqlBuilder.CreateBuilder(query.GetDialectProcessor());
			} else {
				builder = SqlBuilder.CreateBuilder();
			}

			// The formatted query text fills the {0} placeholder, and the method name is passed
			// along with it to ErrorFactory3.J.
			throw ErrorFactory3.J(method, "Normalization is not supported for the SQL statement '{0}'.", new object[] { builder.Build(query) });
		}

		/// <summary>
		/// Maps each enabled flag of normOptions to the matching EvdeFen.Sql option, appending them
		/// in the fixed order of the checks below. If no flag is set, the list is empty.
		/// </summary>
		private static TypedList<EvdeFen.Sql.NormalizationOptions> ToNormalizationOptions(NormalizationOption normOptions) {
			var normOptionsCollection = new TypedList<EvdeFen.Sql.NormalizationOptions>();

			// The four implicit-join flags are exclusive, and comma, natural, cross and inner are
			// checked in that order. Only the first enabled one is added, so enabling both comma
			// and cross adds only ImplicitCommaJoin.
			if (normOptions.NormalizeImplicitCommaJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.ImplicitCommaJoin);
			} else if (normOptions.NormalizeImplicitNaturalJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.ImplicitNaturalJoin);
			} else if (normOptions.NormalizeImplicitCrossJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.ImplicitCrossJoin);
			} else if (normOptions.NormalizeImplicitInnerJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.ImplicitInnerJoin);
			}

			// From here on, every flag is independent and adds its option whenever it is set.
			if (normOptions.NormalizeNestedQueryTableName()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.AppendNestedQueryTableName);
			}

			if (normOptions.NormalizeRightJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.RightJoin);
			}

			if (normOptions.NormalizeNestedJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.NestedJoin);
			}

			if (normOptions.NormalizeEquiInnerJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.EquiInnerJoin);
			}

			if (normOptions.NormalizeTableExprWithQuery()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.TableExprWithQuery);
			}

			if (normOptions.NormalizeConstantColumn()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.ConstantColumn);
			}

			if (normOptions.NormalizeDistinct()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.Distinct);
			}

			if (normOptions.NormalizeCountDistinct()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.Count_Distinct);
			}

			if (normOptions.NormalizeCriteriaInJoin()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.CriteriaInJoin);
			}

			if (normOptions.NormalizeCriteriaWithSubQuery()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.CriteriaWithSubQuery);
			}

			if (normOptions.NormalizePredictTrue()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.PredictTrue);
			}

			if (normOptions.NormalizeCriteriaWithNot()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.CriteriaWithNot);
			}

			if (normOptions.NormalizeCriteria()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.Criteria);
			}

			if (normOptions.NormalizeMinimizeCriteria()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.MinimizeCriteria);
			}

			if (normOptions.NormalizeFormulaAlias()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.FormulaAlias);
			}

			if (normOptions.NormalizeFixUniqueAlias()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.FixUniqueAlias);
			}

			if (normOptions.NormalizeOperationExpression()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.OperationExpression);
			}

			if (normOptions.NormalizeResolveTableAlias()) {
				normOptionsCollection.Add(EvdeFen.Sql.NormalizationOptions.ResolveTableAlias);
			}

			return normOptionsCollection;
		}
		#endregion

		/// <summary>
		/// Each rewriter instance gets its own state object, created at construction.
		/// </summary>
		private SqlQueryRewriterHolders.ErrorState configuration = new SqlQueryRewriterHolders.ErrorState();

		public SqlQueryRewriter() {
		}

		/// <summary>
		/// Holds one non-generic enumerator in a reference-type object; the field is visible within
		/// the assembly and starts out null.
		/// </summary>
		internal sealed class EnumeratorHolder {
			internal System.Collections.IEnumerator Enumerator;

			internal EnumeratorHolder() {
			}
		}
	}
}
