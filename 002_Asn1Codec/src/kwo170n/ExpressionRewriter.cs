/*
 * Base for rewriters that rebuild a SqlExpressionNode tree bottom-up through virtual Rewrite
 * overloads that dispatch on node kind. Apply stores the input, runs the dispatcher and reports
 * whether a different object came back. Result then returns that object, so Apply must run first.
 * Subclasses override single overloads and inherit recursion through the rest. Nodes are rebuilt
 * only when a child comes back as a different object, except calls, which are always rebuilt.
 */
namespace kwo170n
{
    internal abstract class ExpressionRewriter
    {
        protected internal SqlExpressionNode original;
        /// <summary>
        /// The first dispatch sets this from None to Expression or Condition, and nothing resets it
        /// to None. An instance therefore keeps the scope of its first input. Calls set
        /// FunctionArgument only while their arguments are rewritten.
        /// </summary>
        protected internal ExpressionRewriter.Scope scope;
        private SqlExpressionNode rewritten;
        /// <summary>
        /// Assigned by TableQualifier's constructor and read by its column override.
        /// </summary>
        internal StatementTable table;

        protected internal ExpressionRewriter()
        {
            this.scope = ExpressionRewriter.Scope.None;
        }

        protected internal bool Apply(SqlExpressionNode b)
        {
            this.original = b;
            this.rewritten = this.Rewrite(this.original);
            // This is reference comparison: the result is true only when a new object came back,
            // even if its contents are equal.
            return (object) this.rewritten != this.original;
        }

        protected internal SqlExpressionNode Result()
        {
            return this.rewritten;
        }

        /// <summary>
        /// Nodes that are neither ERj nor ERQ, including null, come back as they are.
        /// </summary>
        protected internal virtual SqlExpressionNode Rewrite(SqlExpressionNode b)
        {
            object result = b;
            if (b is ERj)
            {
                if (this.scope == ExpressionRewriter.Scope.None)
                {
                    this.scope = ExpressionRewriter.Scope.Expression;
                }
                result = this.Rewrite((ERj) b);
            }
            else if (b is ERQ)
            {
                if (this.scope == ExpressionRewriter.Scope.None)
                {
                    this.scope = ExpressionRewriter.Scope.Condition;
                }
                result = this.Rewrite((ERQ) b);
            }
            return result as SqlExpressionNode;
        }

        protected internal virtual ERj Rewrite(ERj b)
        {
            // ERj kinds other than the five checked below pass through unchanged.
            SqlExpressionNode result = b;
            if (b is EFg)
            {
                result = this.Rewrite((EFg) b);
            }
            else if (b is EFR)
            {
                result = this.Rewrite((EFR) b);
            }
            else if (b is EFY)
            {
                result = this.Rewrite((EFY) b);
            }
            else if (b is ERi)
            {
                result = this.Rewrite((ERi) b);
            }
            else if (b is EgE)
            {
                result = this.Rewrite((EgE) b);
            }
            return (ERj) result;
        }

        protected internal virtual ERj Rewrite(EFg b)
        {
            return b;
        }

        protected internal virtual ERj Rewrite(EFR b)
        {
            CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
            // The scope switch lets overrides such as ColumnResolver recognize function arguments.
            // Restoring the saved scope afterwards lets nested calls unwind back to the enclosing
            // scope.
            ExpressionRewriter.Scope previousScope = this.scope;
            this.scope = ExpressionRewriter.Scope.FunctionArgument;
            using (CloneableListEnumerator<SqlExpressionNode> enumerator = (CloneableListEnumerator<SqlExpressionNode>) b.K().g())
            {
                while (enumerator.MoveNext())
                {
                    SqlExpressionNode argument = this.Rewrite(enumerator.i as SqlExpressionNode);
                    arguments.Add(argument);
                }
            }
            this.scope = previousScope;
            // A new EFR is built even when no argument changed, so Apply reports a change whenever
            // the traversal reaches a call.
            return new EFR(b.f(), b.P(), arguments);
        }

        protected internal virtual ERj Rewrite(EFY b)
        {
            EFa arithmetic = (EFa) b.nj();
            object result = arithmetic;
            object left = arithmetic.w();
            object right = arithmetic.O();
            object newLeft = this.Rewrite(left as SqlExpressionNode);
            object newRight = this.Rewrite(right as SqlExpressionNode);
            if (newLeft != left || newRight != right)
            {
                result = new EFa(arithmetic.a(), (SqlExpressionNode) newLeft, (SqlExpressionNode) newRight);
            }
            // The EFY is rebuilt around a new EFa, keeping its P() value, only when an operand
            // changed.
            return (result == (object) arithmetic) ? (ERj) b : new EFY(b.P(), (EFa) result);
        }

        protected internal virtual ERj Rewrite(EgE b)
        {
            return b;
        }

        protected internal virtual ERj Rewrite(ERi b)
        {
            return b;
        }

        protected internal virtual ERQ Rewrite(ERQ b)
        {
            if (b is ERB)
            {
                ERB binary = (ERB) b;
                object left = binary.v();
                object newLeft = this.Rewrite(left as SqlExpressionNode);
                object right = binary.X();
                object newRight = this.Rewrite(right as SqlExpressionNode);
                if (newLeft != left || newRight != right)
                {
                    b = new ERB(newLeft as SqlExpressionNode, binary.T(), newRight as SqlExpressionNode);
                }
            }
            else if (b is ERX)
            {
                ERX comparison = (ERX) b;
                object left = comparison.Q();
                object newLeft = this.Rewrite((SqlExpressionNode) left);
                object right = comparison.J();
                object newRight = this.Rewrite(right as SqlExpressionNode);
                if (newLeft != left || newRight != right)
                {
                    b = new ERX((SqlExpressionNode) newLeft, comparison.a(), comparison.B(), newRight as SqlExpressionNode, comparison.WQ());
                }
            }
            else if (b is ERC)
            {
                ERC negation = (ERC) b;
                // The ERC operand goes back through the general dispatcher, so it may be an
                // expression or a condition.
                object operand = this.Rewrite(negation.L());
                if (operand != (object) negation.L())
                {
                    b = new ERC(operand as SqlExpressionNode);
                }
            }
            // Condition kinds other than ERB, ERX and ERC are returned as they are.
            return b;
        }

        public enum Scope
        {
            None,
            Expression,
            FunctionArgument,
            Condition
        }
    }
}
