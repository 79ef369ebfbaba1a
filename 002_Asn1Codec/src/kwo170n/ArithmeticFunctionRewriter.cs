/*
 * Converts each EFa node into an EFR call named "EXPR". Its arguments are a kind-k literal built
 * from B(), followed by the recursively rewritten w() and O() values, so nested EFa trees become
 * nested EXPR calls. EFY nodes, and EXPR calls wrapping a single EFa, go through the same
 * conversion but keep their own P() value.
 */
namespace kwo170n
{
    internal sealed class ArithmeticFunctionRewriter : ExpressionRewriter
    {
        public ArithmeticFunctionRewriter()
        {
        }

        protected internal override SqlExpressionNode Rewrite(SqlExpressionNode b)
        {
            object result;
            if (b is EFa)
            {
                EFa arithmetic = (EFa) b;
                object left = arithmetic.w();
                object right = arithmetic.O();
                CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
                arguments.Add(new EgM(SqlLiteralKind.k, arithmetic.B()));
                // Each operand goes back through this override, so an EFa at any depth is
                // converted too.
                arguments.Add(this.Rewrite(left as SqlExpressionNode));
                arguments.Add(this.Rewrite(right as SqlExpressionNode));
                result = new EFR("EXPR", arguments);
            }
            else
            {
                result = base.Rewrite(b);
            }
            return result as SqlExpressionNode;
        }

        protected internal override ERj Rewrite(EFY b)
        {
            EFa arithmetic = (EFa) b.nj();
            // This cast holds because the EFa branch above always returns an EFR.
            EFR function = (EFR) this.Rewrite((SqlExpressionNode) arithmetic);
            return new EFR(function.f(), b.P(), function.K(), function.u());
        }

        protected internal override ERj Rewrite(EFR b)
        {
            if (StringTools.Fb("EXPR", b.f()) && b.K().v() == 1 && b.K().u(0) is EFa)
            {
                EFR function = (EFR) this.Rewrite(b.K().u(0));
                return new EFR(b.f(), b.P(), function.K(), b.u());
            }
            return base.Rewrite(b);
        }
    }
}
