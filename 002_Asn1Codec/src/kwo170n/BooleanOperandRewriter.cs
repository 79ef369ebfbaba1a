namespace kwo170n
{
    /// <summary>
    /// Wraps non-condition operands of AND, OR and NOT in a comparison with TRUE so every operand
    /// is a boolean condition.
    /// </summary>
    internal sealed class BooleanOperandRewriter : ExpressionRewriter
    {
        protected internal override ERQ Rewrite(ERQ b)
        {
            if (b is ERB)
            {
                ERB binary = (ERB) b;
                object left = binary.v();
                if ((left as ERT) is ERQ)
                {
                    left = this.Rewrite((ERQ) (left as ERT));
                }
                else
                {
                    left = new ERX(left as ERT, EEw.P, "PREDICT TRUE", (ERT) new EgM(new SqlLiteral(SqlLiteralKind.F, "TRUE")));
                }
                object right = binary.X();
                if ((ERT) right is ERQ)
                {
                    right = this.Rewrite((ERQ) (right as ERT));
                }
                else
                {
                    right = new ERX((ERT) right, EEw.P, "PREDICT TRUE", (ERT) new EgM(new SqlLiteral(SqlLiteralKind.F, "TRUE")));
                }
                // A new connective is built only if either side was wrapped or rewritten.
                if (left != (object) binary.v() || right != (object) binary.X())
                {
                    b = new ERB(left as ERT, binary.T(), (ERT) right);
                }
            }
            else if (b is ERC)
            {
                ERC negation = (ERC) b;
                object operand = negation.L();
                // NOT over a condition is left unchanged and its operand is not rewritten further.
                if (!((ERT) operand is ERQ))
                {
                    return new ERC(new ERX(operand as ERT, EEw.P, "PREDICT TRUE", (ERT) new EgM(new SqlLiteral(SqlLiteralKind.F, "TRUE"))));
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
