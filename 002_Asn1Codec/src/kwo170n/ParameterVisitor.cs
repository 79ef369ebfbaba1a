/*
 * Rewrites parameter nodes during a tree walk when dbf is cV.h or cV.a. Each EgM whose f() is
 * false is replaced by a new EgM, named from "@" and one more than dbg.m().v(), and the new node
 * is added to dbg.m(). GroupingExpression arguments are visited in place, and under cV.a the nq()
 * value of an EFg is visited as well.
 */
namespace kwo170n
{
    internal class ParameterVisitor : nvg
    {
        protected override SqlExpressionNode Visit(SqlExpressionNode expression)
        {
            if (this.dbf == nvg.cV.h || this.dbf == nvg.cV.a)
            {
                if (expression is EgM)
                {
                    EgM parameter = (EgM)expression;
                    if (!parameter.f())
                    {
                        string name = ConcatProxy.K<object, object>("@", this.dbg.m().v() + 1, '\u0360', '\u031F');
                        EgM numbered = new EgM(name, parameter.nn());
                        this.dbg.m().Add(numbered);
                        return numbered;
                    }
                }
                else if (expression is GroupingExpression)
                {
                    SqlExpressionNode[] arguments = ((GroupingExpression)expression).v();
                    for (int index = 0; index < arguments.Length; index++)
                    {
                        // Arguments are overwritten inside the array, so the same
                        // GroupingExpression is returned with its children rewritten.
                        arguments[index] = this.Visit(arguments[index]);
                    }
                    return expression;
                }
            }
            return base.Visit(expression);
        }

        protected override ERj Visit(ERj binding)
        {
            if (this.dbf == nvg.cV.a && binding is EFg)
            {
                EFg assignment = (EFg)binding;
                if (assignment.nq() != null)
                {
                    SqlExpressionNode visited = this.Visit(assignment.nq());
                    // Compares references, so a new EFg is built only when the visit replaced the
                    // node; otherwise the binding goes to the base visit.
                    if ((object)visited != (object)assignment.nq())
                    {
                        return new EFg(assignment.f(), visited);
                    }
                }
            }
            return base.Visit(binding);
        }

        internal sealed class Block
        {
            internal uint[] Words;
            internal byte[] Bytes;
            internal ulong Count;
        }
    }
}
