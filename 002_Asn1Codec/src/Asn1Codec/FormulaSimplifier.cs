/*
 * Simplifies formulas in a parsed SQL statement while it is walked as a SqlModifier. Columns and
 * conditions that contain arithmetic operations anywhere below them are handed to a fresh
 * OperationExpressionRewriter. IF formulas become CASE formulas, and a NEGATE directly inside an
 * aggregate is moved outside it. For tables the walk goes into subqueries through a new
 * FormulaSimplifier, and into nested and joined tables through recursion.
 */
using EvdeFen.Sql;

namespace Asn1Codec
{
    sealed class FormulaSimplifier : SqlModifier
    {
        /// <summary>
        /// Searches recursively: operation columns and expressions count directly, a formula counts
        /// if any non-null parameter does, and a condition node is checked by
        /// ConditionHasOperation. Anything else, such as a plain column or a constant, gives false.
        /// </summary>
        static bool HasOperation(SqlExpression expression)
        {
            bool result = false;

            if (expression is SqlOperationColumn)
                result = true;
            else if (expression is SqlOperationExpression)
                result = true;
            else if (expression is SqlFormulaColumn)
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)expression;

                // Null parameters are skipped, which covers the empty first slot of the CASE
                // formulas built below. The loop stops at the first parameter that contains an
                // operation.
                foreach (SqlExpression parameter in formula.GetParameters())
                {
                    if (parameter == null)
                        continue;

                    result = HasOperation(parameter);

                    if (result)
                        break;
                }
            }
            else if (expression is SqlConditionNode)
                result = ConditionHasOperation((SqlConditionNode)expression);

            return result;
        }

        /// <summary>
        /// Criteria are checked on both sides and AND/OR nodes on both children. Other node kinds,
        /// including SqlConditionNot, report false, so operations under a NOT are not rewritten
        /// here.
        /// </summary>
        static bool ConditionHasOperation(SqlConditionNode node)
        {
            bool result = false;

            if (node is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)node;

                var left = criteria.GetLeft();
                var right = criteria.GetRight();

                if (HasOperation(left) || HasOperation(right))
                    result = true;
            }
            else if (node is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)node;

                result = ConditionHasOperation((SqlConditionNode)condition.GetLeft());

                if (!result)
                    result = ConditionHasOperation((SqlConditionNode)condition.GetRight());
            }

            return result;
        }

        /// <summary>
        /// Criteria are always rebuilt, and only sides containing an operation are passed through a
        /// new rewriter each. GetRewritten is read whatever TryRewrite returned, because an
        /// unchanged side comes back as the same instance. AND/OR nodes recurse only into children
        /// with operations but are always rebuilt; other node kinds return unchanged.
        /// </summary>
        static SqlConditionNode RewriteCondition(SqlConditionNode node)
        {
            object result = node;

            if (node is SqlCriteria)
            {
                SqlCriteria criteria = (SqlCriteria)node;

                var left = criteria.GetLeft();

                if (HasOperation(left))
                {
                    OperationExpressionRewriter rewriter = new OperationExpressionRewriter();
                    rewriter.TryRewrite(left);
                    left = rewriter.GetRewritten();
                }

                var right = criteria.GetRight();

                if (HasOperation(right))
                {
                    OperationExpressionRewriter rewriter = new OperationExpressionRewriter();
                    rewriter.TryRewrite(right);
                    right = rewriter.GetRewritten();
                }

                result = new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right, criteria.GetEscape());
            }
            else if (node is SqlCondition)
            {
                SqlCondition condition = (SqlCondition)node;

                var left = condition.GetLeft();

                if ((left as SqlExpression) is SqlConditionNode)
                {
                    if (ConditionHasOperation((SqlConditionNode)(left as SqlExpression)))
                    {
                        left = RewriteCondition((SqlConditionNode)left);
                    }
                }

                var right = condition.GetRight();

                if (right is SqlConditionNode)
                {
                    if (ConditionHasOperation((SqlConditionNode)right))
                    {
                        right = RewriteCondition((SqlConditionNode)right);
                    }
                }

                result = new SqlCondition(left, condition.GetLogicOp(), right);
            }

            return (SqlConditionNode)result;
        }

        protected override SqlConditionNode Visit(SqlConditionNode node)
        {
            object result;

            if (ConditionHasOperation(node))
            {
                node = RewriteCondition(node);
            }

            result = node;

            return result as SqlConditionNode;
        }

        /// <summary>
        /// Any of three parts can change the table: its subquery, simplified in place by a new
        /// FormulaSimplifier whose Modify result starts the changed flag; its nested join; and the
        /// table of its join. Only when one changed is a new SqlTable built, carrying catalog,
        /// schema, name, alias and table-valued function unchanged.
        /// </summary>
        protected override SqlTable Visit(SqlTable table)
        {
            object query = table.GetQuery();
            object nestedJoin = table.GetNestedJoin();
            ISqlCloneable join = table.GetJoin();

            bool changed = false;

            if (query as SqlQueryStatement != null)
            {
                FormulaSimplifier simplifier = new FormulaSimplifier();

                changed = (simplifier as SqlModifier).Modify(new SqlParser((SqlStatement)(query as SqlQueryStatement)));
            }

            if (nestedJoin as SqlTable != null)
            {
                var visited = Visit(nestedJoin as SqlTable);

                if (visited != (nestedJoin as SqlTable))
                {
                    nestedJoin = visited;

                    changed = true;
                }
            }

            if (join as SqlJoin != null)
            {
                var visited = Visit(((SqlJoin)join).GetTable());

                if (visited != ((SqlJoin)join).GetTable())
                {
                    // The join keeps its type, condition and flags; its condition is not visited
                    // here.
                    join = new SqlJoin(((SqlJoin)join).GetJoinType()
                        , visited
                        , ((SqlJoin)join).GetCondition()
                        , ((SqlJoin)join).IsEach()
                        , ((SqlJoin)join).HasOuter());

                    changed = true;
                }
            }

            if (changed)
            {
                table = new SqlTable(table.GetCatalog()
                                  , table.GetSchema()
                                  , table.GetName()
                                  , table.GetAlias()
                                  , join as SqlJoin
                                  , nestedJoin as SqlTable
                                  , (SqlQueryStatement)query
                                  , table.GetTableValueFunction());
            }

            return table;
        }

        protected override SqlColumn Visit(SqlColumn column)
        {
            object result;

            // The branches are tried in order, so a column that contains any operation is only
            // sent to the rewriter and never reaches the IF or aggregate cases.
            if (HasOperation(column))
            {
                OperationExpressionRewriter rewriter = new OperationExpressionRewriter();
                rewriter.TryRewrite((SqlExpression)column);

                result = (SqlColumn)rewriter.GetRewritten();
            }
            else if (column is SqlFormulaColumn && StringUtil.ru("IF", ((SqlFormulaColumn)column).GetColumnName()))
            {
                SqlFormulaColumn formula = (SqlFormulaColumn)column;

                var parameters = new SqlCollection<SqlExpression>();
                // The empty slot goes first, so IF(c, a, b) becomes CASE(null, c, a, b) with the
                // original alias.
                parameters.Add(null);

                foreach (SqlExpression parameter in formula.GetParameters()) parameters.Add(parameter);

                result = new SqlFormulaColumn("CASE", formula.GetAlias(), parameters);
            }
            else if (SqlQueryRewriter.IsAggregateExpression(column))
            {
                SqlFormulaColumn aggregate = (SqlFormulaColumn)column;

                // The NEGATE folding applies only when the aggregate has exactly one parameter and
                // it is a formula. The cast above assumes IsAggregateExpression matched only
                // formula columns.
                if (1 == aggregate.GetParameters().Size() && aggregate.GetParameters().Get(0) is SqlFormulaColumn)
                {
                    SqlFormulaColumn negate = (SqlFormulaColumn)aggregate.GetParameters().Get(0);

                    if (StringUtil.ru("NEGATE", negate.GetColumnName())) // E.g. MIN(NEGATE(ColumnValue)) = NEGATE(MAX(ColumnValue))
                    {
                        var inner = negate.GetParameters().Get(0);

                        // Swapping MIN and MAX keeps the result: for x = 2 and 5, MIN(-x) is -5,
                        // which equals -(MAX(x)). SUM and other aggregates keep their name, so
                        // SUM(NEGATE(x)) becomes NEGATE(SUM(x)).
                        if (StringUtil.ru("MIN", aggregate.GetColumnName()))
                        {
                            aggregate = new SqlFormulaColumn("MAX", aggregate.GetAlias(), aggregate.GetParameters());
                            // The new aggregate shares the original parameter list, so this Set
                            // also changes the list of the aggregate that was passed in.
                            aggregate.GetParameters().Set(0, inner);
                        }
                        else if (StringUtil.ru("MAX", aggregate.GetColumnName()))
                        {
                            aggregate = new SqlFormulaColumn("MIN", aggregate.GetAlias(), aggregate.GetParameters());
                            aggregate.GetParameters().Set(0, inner);
                        }
                        else aggregate.GetParameters().Set(0, inner);

                        // The NEGATE's own list is reused: its only slot now holds the aggregate,
                        // and the rebuilt NEGATE takes the aggregate's alias.
                        negate.GetParameters().Set(0, aggregate);

                        negate = new SqlFormulaColumn("NEGATE", aggregate.GetAlias(), negate.GetParameters());

                        // COUNT does not depend on the sign, so it is returned without the NEGATE.
                        result = StringUtil.ru("COUNT", aggregate.GetColumnName()) ? (object)aggregate : negate;
                    }
                    else
                    {
                        // A single formula parameter other than NEGATE is left to the base
                        // modifier's handling of the column.
                        result = base.Visit(column);
                    }
                }
                else result = column;
            }
            else result = column;

            return (SqlColumn)result;
        }

        public FormulaSimplifier() { }
    }
}
