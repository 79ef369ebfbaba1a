/*
 * Resolves qualified column references against a map from table alias to candidate columns, and
 * supplies a base for rewriting SQL expression trees. ColumnResolver2 runs as a SqlModifier: for
 * each general column whose table key is in the map, it picks the first matching candidate and
 * rebuilds the reference according to the clause currently being visited. ExpressionRewriterBase
 * sends each expression to a type-specific Rewrite overload and returns the same instance when
 * nothing below changed, so callers detect a change by reference. PredictTrueRewriter builds on it
 * to turn bare operands of logical conditions into explicit tests against TRUE.
 */
using System.Data;
using System.Runtime.InteropServices;
using EvdeFen.Sql;

namespace Asn1Codec
{
    sealed class ColumnResolver2 : SqlModifier
    {
        /// <summary>
        /// Keyed by the string StringUtil.RJ yields for a table alias; each value is the ordered
        /// list of columns that FindColumn searches for that alias.
        /// </summary>
        TypedHashtable<string, SqlCollection<SqlColumn>> tableColumns = null;

        public ColumnResolver2(TypedHashtable<string, SqlCollection<SqlColumn>> columnsByTable) { tableColumns = columnsByTable; }

        /// <summary>
        /// Only a SqlGeneralColumn with a table qualifier whose key is in the map can be replaced;
        /// any other column, a failed lookup, or a match without a table returns the same instance.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column)
        {
            if (column is SqlGeneralColumn)
            {
                var general = (SqlGeneralColumn)column;

                if (general.GetTable() != null)
                {
                    var tableAlias = general.GetTable().GetAlias();

                    System.IComparable<string> key = StringUtil.RJ(tableAlias);

                    if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(tableColumns, key as string, 647, 696))
                    {
                        var match = FindColumn(general, tableColumns.Get2((string)key));

                        if (match != null && match.GetTable() != null)
                        {
                            // The result depends on the clause in _clause: in the select list the
                            // reference keeps its own name and alias and takes only the match's
                            // table; in WHERE and HAVING both table and name come from the match,
                            // so a reference to a candidate's alias becomes that candidate's
                            // column name; in any other clause, ORDER BY included, it becomes a
                            // bare column built from the reference's own alias.
                            if (_clause == CLAUSE_TYPE.COLUMNS)
                            {
                                column = general.HasAlias() ? new SqlGeneralColumn(match.GetTable(), general.GetColumnName(), general.GetAlias()) : new SqlGeneralColumn(match.GetTable(), general.GetColumnName());
                            }
                            else if (_clause == CLAUSE_TYPE.CRITERIA || _clause == CLAUSE_TYPE.HAVING)
                            {
                                column = new SqlGeneralColumn(match.GetTable(), match.GetColumnName());
                            }
                            else
                            {
                                column = new SqlGeneralColumn(general.GetAlias());
                            }
                        }
                    }
                }
            }

            return column;
        }

        protected override SqlOrderSpec Visit(SqlOrderSpec orderSpec)
        {
            // Only ORDER BY entries whose expression is a column are resolved. Visit(SqlColumn)
            // then takes its last branch, so a matched t.x becomes a bare column named by t.x's
            // alias. The spec is rebuilt with the same direction and null flags even when the
            // column is unchanged.
            if (_clause == CLAUSE_TYPE.ORDERBY)
            {
                if (orderSpec.GetExpr() as SqlColumn != null)
                {
                    var column = Visit((SqlColumn)orderSpec.GetExpr());

                    orderSpec = new SqlOrderSpec(column
                                      , orderSpec.GetOrder()
                                      , orderSpec.IsNullsFirst()
                                      , orderSpec.HasNulls());
                }
            }

            return orderSpec;
        }

        /// <summary>
        /// Returns the first candidate whose name or alias passes StringUtil.rP against the
        /// searched name, so earlier entries win when several match; an empty list or no match
        /// gives null.
        /// </summary>
        SqlColumn FindColumn(SqlColumn column, SqlCollection<SqlColumn> candidates)
        {
            SqlExpression found = null;

            foreach (SqlColumn candidate in candidates)
            {
                if (StringUtil.rP(column.GetColumnName(), candidate.GetColumnName())
                    || StringUtil.rP(column.GetColumnName(), candidate.GetAlias()))
                {
                    found = candidate;
                    break;
                }
            }

            return found as SqlColumn;
        }
    }

    /// <summary>
    /// Callers run TryRewrite once and then read GetRewritten. Overloads return their input
    /// instance when no child changed and a new node otherwise, which is what makes the reference
    /// test in TryRewrite mean "something changed".
    /// </summary>
    abstract class ExpressionRewriterBase
    {
        protected internal SqlExpression Original;
        SqlExpression rewritten;
        protected internal RewriteContext Context;

        protected internal ExpressionRewriterBase() { Context = RewriteContext.None; }

        protected internal bool TryRewrite(SqlExpression expression)
        {
            this.Original = expression;
            rewritten = Rewrite(this.Original);

            // True only when a different instance came back. GetRewritten returns null until
            // TryRewrite has run.
            return rewritten != this.Original;
        }

        protected internal SqlExpression GetRewritten()
        {
            return rewritten;
        }

        /// <summary>
        /// Context is set only while still None, so it records the kind of the outermost expression
        /// and nested calls leave it alone. Expressions that are neither columns nor condition
        /// nodes pass through unchanged.
        /// </summary>
        protected internal virtual SqlExpression Rewrite(SqlExpression expression)
        {
            object result = expression;

            if (expression is SqlColumn)
            {
                if (Context == RewriteContext.None)
                    Context = RewriteContext.Column;

                result = Rewrite((SqlColumn)expression);
            }
            else if (expression is SqlConditionNode)
            {
                if (Context == RewriteContext.None)
                    Context = RewriteContext.Condition;

                result = Rewrite((SqlConditionNode)expression);
            }

            return result as SqlExpression;
        }

        /// <summary>
        /// Column types other than these five come back unchanged.
        /// </summary>
        protected internal virtual SqlColumn Rewrite(SqlColumn column)
        {
            ISqlElement result = column;

            if (column is SqlGeneralColumn)
            {
                result = Rewrite((SqlGeneralColumn)column);
            }
            else if (column is SqlFormulaColumn)
            {
                result = Rewrite((SqlFormulaColumn)column);
            }
            else if (column is SqlOperationColumn)
            {
                result = Rewrite((SqlOperationColumn)column);
            }
            else if (column is SqlConstantColumn)
            {
                result = Rewrite((SqlConstantColumn)column);
            }
            else if (column is SqlSubQueryColumn)
            {
                result = Rewrite((SqlSubQueryColumn)column);
            }

            return result as SqlColumn;
        }

        protected internal virtual SqlColumn Rewrite(SqlGeneralColumn column)
        {
            return column;
        }

        /// <summary>
        /// Unlike the other overloads this always builds a new formula, so TryRewrite reports a
        /// change for any formula even when no parameter changed.
        /// </summary>
        protected internal virtual SqlColumn Rewrite(SqlFormulaColumn column)
        {
            var parameters = new SqlCollection<SqlExpression>();

            // Parameters are rewritten under the Formula context, and the caller's context is
            // restored afterwards so work outside the formula sees the earlier kind.
            RewriteContext savedContext = Context;
            Context = RewriteContext.Formula;

            foreach (SqlExpression parameter in column.GetParameters())
            {
                SqlExpression rewrittenParameter = Rewrite(parameter);
                parameters.Add(rewrittenParameter);
            }

            Context = savedContext;

            return new SqlFormulaColumn(column.GetColumnName()
                                      , column.GetAlias()
                                      , parameters);
        }

        protected internal virtual SqlColumn Rewrite(SqlOperationColumn column)
        {
            SqlOperationExpression originalExpression = (SqlOperationExpression)column.GetExpr();
            SqlOperationExpression expression = originalExpression;

            var left = originalExpression.GetLeft();
            var right = originalExpression.GetRight();

            var newLeft = Rewrite(left);
            var newRight = Rewrite(right);

            // A new operation is built only when a side changed. The second check is true exactly
            // in that case; otherwise the original column is returned.
            if (newLeft != left || newRight != right)
            {
                expression = new SqlOperationExpression(originalExpression.GetOperator(), newLeft, newRight);
            }

            if (expression != originalExpression)
            {
                return new SqlOperationColumn(column.GetAlias(), expression);
            }

            return column;
        }

        protected internal virtual SqlColumn Rewrite(SqlSubQueryColumn column)
        {
            return column;
        }

        protected internal virtual SqlColumn Rewrite(SqlConstantColumn column)
        {
            return column;
        }

        /// <summary>
        /// Covers three node kinds, each rebuilt only when a child changed, keeping the logic
        /// operator, comparison operator, custom operator and escape. Other node kinds return
        /// unchanged.
        /// </summary>
        protected internal virtual SqlConditionNode Rewrite(SqlConditionNode node)
        {
            object result = node;

            if (node is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)node;

                var left = condition.GetLeft();
                var newLeft = Rewrite(left);

                var right = condition.GetRight();
                var newRight = Rewrite(right);

                if (newLeft != left || newRight != right)
                {
                    result = new SqlCondition(newLeft
                                       , condition.GetLogicOp()
                                       , newRight);
                }
            }
            else if (node is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)node;

                var left = criteria.GetLeft();
                var newLeft = Rewrite(left);

                var right = criteria.GetRight();
                var newRight = Rewrite(right);

                if (newLeft != left || newRight != right)
                {
                    result = new SqlCriteria(newLeft
                                      , criteria.GetOperator()
                                      , criteria.GetCustomOp()
                                      , newRight
                                      , criteria.GetEscape());
                }
            }
            else if (node is SqlConditionNot)
            {
                SqlConditionNot notNode = (SqlConditionNot)node;

                var inner = Rewrite(notNode.GetCondition());

                if (inner != notNode.GetCondition())
                {
                    result = new SqlConditionNot(inner);
                }
            }

            return result as SqlConditionNode;
        }

        /// <summary>
        /// LayoutKind.Auto lets the runtime choose field order, so this struct has no fixed memory
        /// layout for interop.
        /// </summary>
        [StructLayout(LayoutKind.Auto)]
        internal struct TableSet
        {
            internal SqlCollection<SqlTable> Tables;
        }

        /// <summary>
        /// None means no top-level Rewrite(SqlExpression) call has fixed the kind yet.
        /// </summary>
        public enum RewriteContext
        {
            None = 0,
            Column = 1,
            Formula = 2,
            Condition = 3
        }
    }

    /// <summary>
    /// Rewrites logical conditions so that every operand that is not itself a condition node
    /// becomes a SqlCriteria comparing it with the boolean TRUE by IS, carrying the custom operator
    /// text "PREDICT TRUE".
    /// </summary>
    sealed class PredictTrueRewriter : ExpressionRewriterBase
    {
        protected internal override SqlConditionNode Rewrite(SqlConditionNode node)
        {
            object result = node;

            if (node is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)node;

                var left = condition.GetLeft();
                SqlExpression newLeft;
                SqlExpression newRight;

                // Condition-node sides are descended into instead of wrapped; a criteria side
                // reaches the base overload through the final else branch. For "flag AND amount >
                // 1", flag is wrapped and amount > 1 is only descended into. A wrapped side is
                // always a new node, so such a condition is always rebuilt.
                if (left is SqlConditionNode)
                {
                    newLeft = Rewrite((SqlConditionNode)left);
                }
                else
                {
                    newLeft = new SqlCriteria(left
                                      , ComparisonType.IS
                                      , "PREDICT TRUE"
                                      , (SqlExpression)
                                        new SqlValueExpression(new SqlValue(SqlValueType.BOOLEAN, "TRUE")));
                }

                var right = condition.GetRight();

                if (right is SqlConditionNode)
                {
                    newRight = Rewrite((SqlConditionNode)right);
                }
                else
                {
                    newRight = new SqlCriteria(right
                                      , ComparisonType.IS
                                      , "PREDICT TRUE"
                                      , (SqlExpression)
                                        new SqlValueExpression(new SqlValue(SqlValueType.BOOLEAN, "TRUE")));
                }

                if (newLeft != condition.GetLeft() || newRight != condition.GetRight())
                {
                    result = new SqlCondition(newLeft
                                      , condition.GetLogicOp()
                                      , newRight);
                }
            }
            else if (node is SqlConditionNot)
            {
                SqlConditionNot notNode = (SqlConditionNot)node;

                var inner = notNode.GetCondition();

                // A NOT over a condition node is descended into and rebuilt only when its operand changes.
                if (!(inner is SqlConditionNode))
                {
                    // A NOT over a bare operand is always rebuilt around the wrapped criteria.
                    result = new SqlConditionNot(new SqlCriteria(inner
                                                               , ComparisonType.IS
                                                               , "PREDICT TRUE"
                                                               , (SqlExpression)
                                                                 new SqlValueExpression(new SqlValue(SqlValueType.BOOLEAN, "TRUE"))));
                }
                else
                {
                    var newInner = Rewrite((SqlConditionNode)inner);

                    if ((SqlExpression)newInner != notNode.GetCondition())
                    {
                        result = new SqlConditionNot((SqlExpression)newInner);
                    }
                }
            }
            else result = base.Rewrite(node);

            return result as SqlConditionNode;
        }

        /// <summary>
        /// Holds one command parameter's name, two DbType values, source column and direction. It
        /// has only the empty constructor, so callers set the fields directly.
        /// </summary>
        internal sealed class BindParameter
        {
            internal string ParameterName;
            internal DbType DbType;
            internal DbType ExtraDbType;
            internal string SourceColumn;
            internal ParameterDirection Direction;

            internal BindParameter() { }
        }
    }
}
