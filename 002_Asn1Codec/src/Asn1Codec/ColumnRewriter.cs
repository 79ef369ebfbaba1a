/*
 * Rewrites SQL expression trees so that columns written against an outer table reference line up
 * with the columns of that table's inner query. ColumnRewriter finds each column's match in the
 * query's column list and rebuilds it through MapColumn. MapColumn uses TableAliasRewriter to
 * re-qualify columns inside formula and operation columns with the reference table's alias.
 * OperationExpressionRewriter turns operator trees into nested "EXPR" formula columns.
 * ClauseScopedModifier retargets columns according to the clause being visited, and
 * AggregateErrorException joins the messages of several exceptions into one.
 */
using EvdeFen.Sql;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace Asn1Codec
{
	internal sealed class ColumnRewriter : ExpressionRewriterBase
	{
		/// <summary>
		/// Must be non-null and have a query, since every general-column rewrite reads
		/// Table.GetQuery().GetColumns() as its lookup list.
		/// </summary>
		internal SqlTable Table;

		protected internal ColumnRewriter(SqlTable table)
		{
			this.Table = table;
		}

		/// <summary>
		/// With no match the column comes back unchanged. A wildcard is mapped only outside Formula
		/// context. Any other column is mapped when its match is a SqlColumn, and in Formula
		/// context an aliased general result is rebuilt from just its table and column name.
		/// </summary>
		protected internal override SqlColumn Rewrite(SqlGeneralColumn column)
		{
			object result = column;
			object match = QueryJoinAnalyzer.FindMatchingColumn(column, this.Table.GetQuery().GetColumns());
			if (column is SqlWildcardColumn)
			{
				if (this.Context != ExpressionRewriterBase.RewriteContext.Formula && match != null)
				{
					result = ColumnRewriter.MapColumn(match as SqlColumn, column);
				}
			}
			else if (match is SqlColumn)
			{
				result = ColumnRewriter.MapColumn((SqlColumn)match, column);
				if (this.Context == ExpressionRewriterBase.RewriteContext.Formula && ((SqlColumn)result).HasAlias() && ((SqlColumn)result) is SqlGeneralColumn)
				{
					result = new SqlGeneralColumn(((SqlColumn)result).GetTable(), ((SqlColumn)result).GetColumnName());
				}
			}
			return result as SqlColumn;
		}

		/// <summary>
		/// Only SqlCondition, SqlCriteria and SqlConditionNot are rebuilt, and their children are
		/// rewritten first. Any other node kind is returned as the same instance.
		/// </summary>
		protected internal override SqlConditionNode Rewrite(SqlConditionNode condition)
		{
			object result = condition;
			if (condition is SqlCondition)
			{
				SqlCondition sqlCondition = (SqlCondition)condition;
				object left = this.Rewrite(sqlCondition.GetLeft());
				ISqlCloneable right = this.Rewrite(sqlCondition.GetRight());
				result = new SqlCondition((SqlExpression)left, sqlCondition.GetLogicOp(), (SqlExpression)right);
			}
			else if (condition is SqlCriteria)
			{
				SqlCriteria sqlCriteria = (SqlCriteria)condition;
				object left2 = this.Rewrite(sqlCriteria.GetLeft());
				ISqlCloneable right2 = this.Rewrite(sqlCriteria.GetRight());
				// The operator, custom operator and escape are carried over untouched, so only the
				// operands change.
				result = new SqlCriteria((SqlExpression)left2, sqlCriteria.GetOperator(), sqlCriteria.GetCustomOp(), (SqlExpression)right2, sqlCriteria.GetEscape());
			}
			else if (condition is SqlConditionNot)
			{
				SqlConditionNot sqlConditionNot = (SqlConditionNot)condition;
				result = new SqlConditionNot(this.Rewrite(sqlConditionNot.GetCondition()));
			}
			return (SqlConditionNode)result;
		}

		/// <summary>
		/// source is the inner query's matched column and reference is the outer column. When
		/// reference is null, each handled kind returns a clone of source. A source of none of the
		/// five handled kinds is returned as is.
		/// </summary>
		private static SqlColumn MapColumn(SqlColumn source, SqlColumn reference)
		{
			SqlExpression result = source;
			if (source is SqlGeneralColumn)
			{
				if (reference != null)
				{
					// If source is itself a wildcard, source is returned unchanged. If the
					// reference has no table, source is also returned unchanged.
					if (reference is SqlWildcardColumn)
					{
						if (!(source is SqlWildcardColumn))
						{
							if (reference.GetTable() != null)
							{
								SqlTable table = reference.GetTable();
								if (source.GetTable() != null)
								{
									SqlTable sourceTable = source.GetTable();
									SqlTable referenceTable = reference.GetTable();
									// The reference's table is kept unless StringUtil.ru returns
									// false for the two valid names, in which case the source's
									// own table is used.
									if (!StringUtil.ru(sourceTable.GetValidName(), referenceTable.GetValidName()))
									{
										table = source.GetTable();
									}
								}
								if (source.HasAlias())
								{
									result = new SqlGeneralColumn(table, source.GetColumnName(), source.GetAlias());
								}
								else
								{
									result = new SqlGeneralColumn(table, source.GetColumnName());
								}
							}
							else
							{
								result = source;
							}
						}
					}
					else
					{
						// For a non-wildcard reference the column takes the reference's table and
						// keeps the source's column name. The reference's alias, if any, becomes
						// the output name.
						SqlTable targetTable = reference.GetTable();
						if (reference.HasAlias())
						{
							result = new SqlGeneralColumn(targetTable, source.GetColumnName(), reference.GetAlias());
						}
						else
						{
							// Without a reference alias, the reference's column name becomes the
							// alias so the outer name survives. For example, source "cust_id" with
							// reference "id" gives cust_id aliased as id. When StringsEqual
							// reports the names match, no alias is added.
							bool useAlias = true;
							string sourceName = source.GetColumnName();
							string referenceName = reference.GetColumnName();
							if (MelmeTro.unauth_rst.StringsEqual<string, string>(sourceName, referenceName, 414, 483))
							{
								useAlias = false;
							}
							if (useAlias)
							{
								result = new SqlGeneralColumn(targetTable, sourceName, referenceName);
							}
							else
							{
								result = new SqlGeneralColumn(targetTable, sourceName);
							}
						}
					}
				}
				else
				{
					result = (SqlColumn)source.Clone();
				}
			}
			else if (source is SqlFormulaColumn)
			{
				SqlFormulaColumn formula = (SqlFormulaColumn)source;
				if (reference != null)
				{
					SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
					TableAliasRewriter rewriter = new TableAliasRewriter(reference.GetTable());
					// TryRewrite must run before GetRewritten for each parameter. Otherwise the
					// list would collect a result that doesn't belong to that parameter.
					foreach (SqlExpression parameter in formula.GetParameters())
					{
						rewriter.TryRewrite(parameter);
						SqlExpression rewritten = rewriter.GetRewritten();
						parameters.Add(rewritten);
					}
					// Parameters are rewritten and the formula name is kept, but the result is
					// named by the reference's alias.
					result = new SqlFormulaColumn(source.GetColumnName(), reference.GetAlias(), parameters);
				}
				else
				{
					result = (SqlColumn)source.Clone();
				}
			}
			else if (source is SqlConstantColumn)
			{
				if (reference != null)
				{
					// The constant's value expression is kept, and only the name changes to the
					// reference's alias.
					result = new SqlConstantColumn(reference.GetAlias(), (SqlValueExpression)source.GetExpr());
				}
				else
				{
					result = (SqlColumn)source.Clone();
				}
			}
			else if (source is SqlOperationColumn)
			{
				if (reference != null)
				{
					TableAliasRewriter rewriter2 = new TableAliasRewriter(reference.GetTable());
					// The whole operation is rewritten so every general column inside it is
					// re-qualified with the reference table's alias. Its expression is then
					// rewrapped under the reference's alias.
					rewriter2.TryRewrite(source);
					SqlOperationColumn rewrittenColumn = (SqlOperationColumn)rewriter2.GetRewritten();
					result = new SqlOperationColumn(reference.GetAlias(), (SqlOperationExpression)rewrittenColumn.GetExpr());
				}
				else
				{
					result = (SqlColumn)source.Clone();
				}
			}
			else if (source is SqlSubQueryColumn)
			{
				if (reference != null)
				{
					// The subquery expression is placed under the reference's alias, with no table
					// re-qualification.
					result = new SqlSubQueryColumn(reference.GetAlias(), (SqlSubQueryExpression)source.GetExpr());
				}
				else
				{
					result = (SqlColumn)source.Clone();
				}
			}
			return result as SqlColumn;
		}

		/// <summary>
		/// Returns the public properties of the given type, taken from Type.GetProperties().
		/// </summary>
		internal static PropertyInfo[] GetPropertyInfos<T0>(T0 type, short d, int e) where T0 : Type
		{
			return type.GetProperties();
		}
	}
	/// <summary>
	/// Re-qualifies general columns with a table built from only the held table's alias. If the
	/// held table is null, qualified columns lose their table. Columns with no table pass through
	/// unchanged, and column aliases are kept.
	/// </summary>
	internal sealed class TableAliasRewriter : ExpressionRewriterBase
	{
		private CacheChecker.CacheRecord.TableHolder holder = new CacheChecker.CacheRecord.TableHolder();

		protected internal TableAliasRewriter(SqlTable table)
		{
			this.holder.Table = table;
		}

		protected internal override SqlColumn Rewrite(SqlGeneralColumn column)
		{
			SqlExpression result = column;
			object table = column.GetTable();
			if (table is SqlTable)
			{
				SqlTable aliasTable = null;
				if (this.holder.Table != null)
				{
					aliasTable = new SqlTable(this.holder.Table.GetAlias());
				}
				if (column.HasAlias())
				{
					result = new SqlGeneralColumn(aliasTable, column.GetColumnName(), column.GetAlias());
				}
				else
				{
					result = new SqlGeneralColumn(aliasTable, column.GetColumnName());
				}
			}
			return (SqlColumn)result;
		}
	}
	/// <summary>
	/// Converts each operation expression into an "EXPR" formula whose parameters are the
	/// operator's string form, then the rewritten left operand, then the rewritten right operand.
	/// Nested operations become nested formulas, so (a op1 b) op2 c yields EXPR(op2, EXPR(op1, a,
	/// b), c).
	/// </summary>
	internal sealed class OperationExpressionRewriter : ExpressionRewriterBase
	{
		public OperationExpressionRewriter()
		{
		}

		protected internal override SqlExpression Rewrite(SqlExpression expression)
		{
			object result;
			if (expression is SqlOperationExpression)
			{
				SqlOperationExpression sqlOperationExpression = (SqlOperationExpression)expression;
				ISqlCloneable left = sqlOperationExpression.GetLeft();
				ISqlCloneable right = sqlOperationExpression.GetRight();
				object parameters = new SqlCollection<SqlExpression>();
				((SqlCollection<SqlExpression>)parameters).Add(new SqlValueExpression(SqlValueType.STRING, sqlOperationExpression.GetOperatorAsString()));
				((SqlCollection<SqlExpression>)parameters).Add(this.Rewrite((SqlExpression)left));
				((SqlCollection<SqlExpression>)parameters).Add(this.Rewrite((SqlExpression)right));
				SqlColumn sqlColumn = new SqlFormulaColumn("EXPR", (SqlCollection<SqlExpression>)parameters);
				result = (SqlFormulaColumn)sqlColumn;
			}
			else
			{
				result = base.Rewrite(expression);
			}
			return (SqlExpression)result;
		}

		/// <summary>
		/// The cast assumes the column's expression is an operation expression. The resulting
		/// formula takes the column's alias.
		/// </summary>
		protected internal override SqlColumn Rewrite(SqlOperationColumn column)
		{
			SqlExpression expression = (SqlOperationExpression)column.GetExpr();
			SqlFormulaColumn sqlFormulaColumn = (SqlFormulaColumn)this.Rewrite(expression);
			SqlExpression sqlExpression = new SqlFormulaColumn(sqlFormulaColumn.GetColumnName(), column.GetAlias(), sqlFormulaColumn.GetParameters(), sqlFormulaColumn.GetOverClause());
			return (SqlColumn)sqlExpression;
		}

		protected internal override SqlColumn Rewrite(SqlFormulaColumn column)
		{
			object result;
			// Matches a formula that StringUtil.ru accepts as "EXPR" and that wraps exactly one
			// operation expression. It is expanded into the three-parameter form while keeping its
			// own alias and over clause. All other formulas go to the base rewrite.
			if (StringUtil.ru("EXPR", column.GetColumnName()) && column.GetParameters().Size() == 1 && column.GetParameters().Get(0) is SqlOperationExpression)
			{
				SqlColumn sqlColumn = (SqlFormulaColumn)this.Rewrite(column.GetParameters().Get(0));
				SqlExpression sqlExpression = new SqlFormulaColumn(column.GetColumnName(), column.GetAlias(), ((SqlFormulaColumn)sqlColumn).GetParameters(), column.GetOverClause());
				result = (SqlFormulaColumn)sqlExpression;
			}
			else
			{
				result = base.Rewrite(column);
			}
			return (SqlColumn)result;
		}
	}
	internal sealed partial class ClauseScopedModifier : SqlModifier
	{
		/// <summary>
		/// The table that general columns in CRITERIA and HAVING clauses are moved onto.
		/// </summary>
		private SqlTable table;

		public ClauseScopedModifier(SqlTable table)
		{
			this.table = table;
		}

		protected override SqlColumn Visit(SqlColumn column)
		{
			if (column is SqlGeneralColumn)
			{
				SqlGeneralColumn sqlGeneralColumn = (SqlGeneralColumn)column;
				// In CRITERIA and HAVING a general column keeps only its name, and its own table
				// and alias are dropped. ORDER BY and GROUP BY resolve it against the statement's
				// select list. General columns in other clauses are left as they are.
				switch (_clause)
				{
				case SqlModifier.CLAUSE_TYPE.CRITERIA:
				case SqlModifier.CLAUSE_TYPE.HAVING:
					column = new SqlGeneralColumn(this.table, ((SqlColumn)sqlGeneralColumn).GetColumnName());
					break;
				case SqlModifier.CLAUSE_TYPE.ORDERBY:
					column = SqlQueryRewriter.ResolveColumn(sqlGeneralColumn, _statement.GetColumns());
					break;
				case SqlModifier.CLAUSE_TYPE.GROUPBY:
					column = SqlQueryRewriter.ResolveColumn(sqlGeneralColumn, _statement.GetColumns());
					break;
				}
			}
			else if (!(column is SqlOperationColumn) && !(column is SqlConstantColumn) && column is SqlFormulaColumn)
			{
				// Only in CRITERIA are the formula's parameters visited. The rebuilt formula
				// carries only the name and the parameters, with no alias or over clause.
				if (_clause == SqlModifier.CLAUSE_TYPE.CRITERIA)
				{
					SqlFormulaColumn formula = (SqlFormulaColumn)column;
					SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
					foreach (SqlExpression parameter in formula.GetParameters())
					{
						parameters.Add(this.Visit(parameter));
					}
					column = new SqlFormulaColumn(formula.GetColumnName(), parameters);
				}
			}
			return column;
		}

		protected override SqlOrderSpec Visit(SqlOrderSpec orderSpec)
		{
			// Only ORDER BY entries whose expression is a column are rebuilt. Direction and
			// null-ordering settings are copied across.
			if (_clause == SqlModifier.CLAUSE_TYPE.ORDERBY && orderSpec.GetExpr() is SqlColumn)
			{
				object visited = this.Visit((SqlColumn)orderSpec.GetExpr());
				orderSpec = new SqlOrderSpec((SqlColumn)visited, orderSpec.GetOrder(), orderSpec.IsNullsFirst(), orderSpec.HasNulls());
			}
			return orderSpec;
		}

		protected override SqlConditionNode Visit(SqlConditionNode condition)
		{
			object result;
			// EXISTS and IN-select conditions are returned without reaching base.Visit, so nothing
			// inside them is visited by this modifier.
			if (condition is SqlConditionExists)
			{
				result = condition;
			}
			else if (condition is SqlConditionInSelect)
			{
				result = condition;
			}
			else
			{
				result = base.Visit(condition);
			}
			return (SqlConditionNode)result;
		}

	}
	internal sealed class AggregateErrorException : MelmeTro.MIRORELException
	{
		public AggregateErrorException(string message, IList<Exception> exceptions) : base(message, AggregateErrorException.BuildMessage(exceptions))
		{
		}

		/// <summary>
		/// StringUtil.ebs goes between entries but not before the first. Each entry is
		/// StringUtil.cP applied to one exception, and an empty list yields an empty builder.
		/// </summary>
		private static string BuildMessage(IList<Exception> exceptions)
		{
			TextBuilder builder = new TextBuilder();
			foreach (Exception ex in exceptions)
			{
				if (builder.Length > 0)
				{
					builder.Append(StringUtil.ebs);
				}
				builder.Append(StringUtil.cP(ex));
			}
			return ValueHelper2.ConvertToString<object>(builder, 'ʆ', 677);
		}

		/// <summary>
		/// fileName is cast to string before Process.Start, so a T0 that isn't a string throws
		/// InvalidCastException.
		/// </summary>
		internal static Process StartProcess<T0>(T0 fileName, int e, short f) where T0 : class
		{
			return Process.Start((string)(object)fileName);
		}
	}
}
