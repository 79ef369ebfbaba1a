/*
 * Turns condition trees into explicit boolean tests. Any operand of a binary SqlCondition or of a
 * SqlConditionNot that is not itself a condition node is wrapped in a SqlCriteria that compares it
 * with IS against a BOOLEAN TRUE value, using "PREDICT TRUE" as the custom operator text. Binary
 * and NOT nodes are walked here by calling RewriteConditionNode directly. Other node kinds go to
 * the base rewriter, whose RewriteExpression comes back to this override for any nested condition
 * node.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class BooleanPredicateRewriter : SqlExpressionRewriter {
        protected internal override SqlConditionNode RewriteConditionNode(SqlConditionNode c) {
            SqlCondition e;
            SqlExpression g;
            SqlValue i;
            SqlExpression l;
            SqlConditionNot m;
            SqlExpression n;
            SqlConditionNode p;
            bool q = !(c is SqlCondition);
            if (!q) {
                e = (SqlCondition)c;
                g = e.GetLeft();
                // A side that is a condition node is recursed into. A bare side is always wrapped
                // in a new object, for example a AND (b OR c) with plain columns becomes (a IS
                // TRUE) AND ((b IS TRUE) OR (c IS TRUE)).
                q = !(g is SqlConditionNode);
                if (!q) {
                    g = RewriteConditionNode((SqlConditionNode)g);
                } else {
                    i = new SqlValue(SqlValueType.BOOLEAN, "TRUE");
                    g = new SqlCriteria(g, ComparisonType.IS, "PREDICT TRUE", new SqlValueExpression(i));
                }

                l = e.GetRight();
                q = !(l is SqlConditionNode);
                if (!q) {
                    l = RewriteConditionNode((SqlConditionNode)l);
                } else {
                    i = new SqlValue(SqlValueType.BOOLEAN, "TRUE");
                    l = new SqlCriteria(l, ComparisonType.IS, "PREDICT TRUE", new SqlValueExpression(i));
                }

                // Reference comparison: the binary node is rebuilt only when a side changed, so a
                // single wrapped operand is enough to force a new SqlCondition.
                q = g == e.GetLeft() && l == e.GetRight();
                if (!q) {
                    c = new SqlCondition(g, e.GetLogicOp(), l);
                }

                p = c;
            } else {
                q = !(c is SqlConditionNot);
                if (!q) {
                    m = (SqlConditionNot)c;
                    n = m.GetCondition();
                    // A NOT that already wraps a condition is descended into, and rebuilt only when
                    // its operand changes.
                    q = n is SqlConditionNode;
                    if (!q) {
                        i = new SqlValue(SqlValueType.BOOLEAN, "TRUE");
                        c = new SqlConditionNot(new SqlCriteria(n, ComparisonType.IS, "PREDICT TRUE",
                            new SqlValueExpression(i)));
                    } else {
                        l = RewriteConditionNode((SqlConditionNode)n);
                        if (l != n) {
                            c = new SqlConditionNot(l);
                        }
                    }

                    p = c;
                } else {
                    // Criteria and other node kinds keep the base behaviour, so their column sides
                    // are not wrapped. A condition node on either side of a criteria still reaches
                    // this override through RewriteExpression.
                    p = base.RewriteConditionNode(c);
                }
            }

            return p;
        }
    }
}
