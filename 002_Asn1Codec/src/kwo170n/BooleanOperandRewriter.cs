/*
 * Wraps operands that are not conditions inside ERB and ERC conditions. Each such operand becomes
 * an ERX comparing it with the literal TRUE under the "PREDICT TRUE" label. Operands that are
 * already ERQ conditions are handled differently: under ERB they are recursed into, under ERC they
 * are left as they are. Other condition kinds go to the base rewriter.
 */
namespace kwo170n
{
    internal sealed class BooleanOperandRewriter : ExpressionRewriter
    {
        protected internal override ERQ Rewrite(ERQ b)
        {
            if (b is ERB)
            {
                ERB binary = (ERB) b;
                object left = binary.v();
                if ((left as SqlExpressionNode) is ERQ)
                {
                    // Recursing here reaches bare operands of nested ERB and ERC trees at any
                    // depth.
                    left = this.Rewrite((ERQ) (left as SqlExpressionNode));
                }
                else
                {
                    left = new ERX(left as SqlExpressionNode, PredicateOperator.P, "PREDICT TRUE", (SqlExpressionNode) new EgM(new SqlLiteral(SqlLiteralKind.F, "TRUE")));
                }
                object right = binary.X();
                if ((SqlExpressionNode) right is ERQ)
                {
                    right = this.Rewrite((ERQ) (right as SqlExpressionNode));
                }
                else
                {
                    right = new ERX((SqlExpressionNode) right, PredicateOperator.P, "PREDICT TRUE", (SqlExpressionNode) new EgM(new SqlLiteral(SqlLiteralKind.F, "TRUE")));
                }
                // Wrapping always creates a new node. So the original ERB survives only when both
                // sides were conditions that came back as the same objects.
                if (left != (object) binary.v() || right != (object) binary.X())
                {
                    b = new ERB(left as SqlExpressionNode, binary.T(), (SqlExpressionNode) right);
                }
            }
            else if (b is ERC)
            {
                ERC negation = (ERC) b;
                object operand = negation.L();
                // An ERC whose operand is already a condition is returned as is, without recursing
                // into it.
                if (!((SqlExpressionNode) operand is ERQ))
                {
                    return new ERC(new ERX(operand as SqlExpressionNode, PredicateOperator.P, "PREDICT TRUE", (SqlExpressionNode) new EgM(new SqlLiteral(SqlLiteralKind.F, "TRUE"))));
                }
            }
            else
            {
                return base.Rewrite(b);
            }
            return b;
        }
    }
}
