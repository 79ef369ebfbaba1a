/*
 * Normalizes expressions in a statement, acting as an nvg visitor. Any expression or condition
 * holding EFY or EFa nodes, directly or inside call arguments or comparisons, is converted by a
 * fresh ArithmeticFunctionRewriter. IF calls become CASE calls. For calls that Edp.MQ accepts, a
 * single NEGATE argument is moved outside, swapping MIN and MAX. Statement tables are walked by
 * hand: the join clause, the derived table and the where clause's subquery. The table is rebuilt
 * only when one of them reports a change.
 */
namespace kwo170n
{
    internal sealed class ExpressionNormalizer : nvg
    {
        public ExpressionNormalizer()
        {
        }

        /// <summary>
        /// Depth-first test: true for EFY or EFa, and for an EFR when any non-null argument
        /// contains one. Conditions defer to ConditionContainsArithmetic, and every other node
        /// gives false.
        /// </summary>
        private static bool ContainsArithmetic(SqlExpressionNode b)
        {
            bool result = false;
            if (b is EFY)
            {
                result = true;
            }
            else if (b is EFa)
            {
                result = true;
            }
            else if (b is EFR)
            {
                EFR function = (EFR) b;
                using (CloneableListEnumerator<SqlExpressionNode> enumerator = (CloneableListEnumerator<SqlExpressionNode>) function.K().g())
                {
                    while (enumerator.MoveNext())
                    {
                        object item = enumerator.i;
                        if (item as SqlExpressionNode == null)
                        {
                            continue;
                        }
                        // The loop must stop on the first true, because result is overwritten on
                        // each pass. Without the break, a later argument with no arithmetic would
                        // hide an earlier match.
                        result = ContainsArithmetic(item as SqlExpressionNode);
                        if (result)
                        {
                            break;
                        }
                    }
                }
            }
            else if (b is ERQ)
            {
                result = ConditionContainsArithmetic((ERQ) b);
            }
            return result;
        }

        /// <summary>
        /// Only ERX sides and ERB halves are searched. ERC and other condition kinds give false, so
        /// arithmetic under a negation is left unconverted. Both ERB halves are cast to ERQ.
        /// </summary>
        private static bool ConditionContainsArithmetic(ERQ b)
        {
            bool result = false;
            if (b is ERX)
            {
                ERX comparison = (ERX) b;
                object left = comparison.Q();
                object right = comparison.J();
                if (ContainsArithmetic((SqlExpressionNode) left) || ContainsArithmetic((SqlExpressionNode) right))
                {
                    result = true;
                }
            }
            else if (b is ERB)
            {
                ERB binary = (ERB) b;
                result = ConditionContainsArithmetic((ERQ) binary.v());
                if (!result)
                {
                    result = ConditionContainsArithmetic((ERQ) binary.X());
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrites only the parts that hold arithmetic: each ERX side gets its own rewriter, and
        /// each ERB half recurses. A new ERX or ERB is always built, while other condition kinds
        /// come back unchanged.
        /// </summary>
        private static ERQ RewriteCondition(ERQ b)
        {
            SqlExpressionNode expression = b;
            ExpressionRewriter rewriter;
            if (b is ERX)
            {
                ERX comparison = (ERX) b;
                object left = comparison.Q();
                if (ContainsArithmetic((SqlExpressionNode) left))
                {
                    // A fresh rewriter is used for each side, because Apply stores its input and
                    // result on the instance, and the scope set by the first rewrite is never
                    // reset.
                    rewriter = new ArithmeticFunctionRewriter();
                    rewriter.Apply(left as SqlExpressionNode);
                    left = rewriter.Result();
                }
                object right = comparison.J();
                if (ContainsArithmetic((SqlExpressionNode) right))
                {
                    rewriter = new ArithmeticFunctionRewriter();
                    rewriter.Apply(right as SqlExpressionNode);
                    right = rewriter.Result();
                }
                expression = new ERX(left as SqlExpressionNode, comparison.a(), comparison.B(), right as SqlExpressionNode, comparison.WQ());
            }
            else if (b is ERB)
            {
                ERB binary = (ERB) b;
                object left = binary.v();
                if ((SqlExpressionNode) left is ERQ && ConditionContainsArithmetic((ERQ) (left as SqlExpressionNode)))
                {
                    left = RewriteCondition((ERQ) (left as SqlExpressionNode));
                }
                object right = binary.X();
                if ((right as SqlExpressionNode) is ERQ && ConditionContainsArithmetic((ERQ) (right as SqlExpressionNode)))
                {
                    right = RewriteCondition((ERQ) (SqlExpressionNode) right);
                }
                expression = new ERB((SqlExpressionNode) left, binary.T(), right as SqlExpressionNode);
            }
            return expression as ERQ;
        }

        protected override ERQ Visit(ERQ b)
        {
            // Conditions without arithmetic are returned as they are, without calling the base
            // visitor.
            if (ConditionContainsArithmetic(b))
            {
                b = RewriteCondition(b);
            }
            return b;
        }

        protected override StatementTable Visit(StatementTable b)
        {
            object joinClause = b.u();
            object derivedTable = b.J();
            object where = b.S();
            bool changed = false;
            if (joinClause != null)
            {
                // A separate normalizer visits the join clause through O on an EFX wrapper. Only
                // its returned bool is used here, as the rebuild flag; the same joinClause object
                // goes into the rebuilt table.
                ExpressionNormalizer visitor = new ExpressionNormalizer();
                changed = visitor.O(new EFX((ERE) joinClause));
            }
            if (derivedTable != null)
            {
                StatementTable visited = this.Visit((StatementTable) derivedTable);
                if ((object) visited != derivedTable)
                {
                    derivedTable = visited;
                    changed = true;
                }
            }
            if (where != null)
            {
                object visitedQuery = this.Visit(((EFL) where).Q());
                // Reference comparison: the where clause is rebuilt around the new subquery only
                // when visiting returned a different table.
                if (visitedQuery != (object) ((EFL) where).Q())
                {
                    where = new EFL(((EFL) where).T(), (StatementTable) visitedQuery, ((EFL) where).w(), ((EFL) where).O(), ((EFL) where).m());
                    changed = true;
                }
            }
            if (changed)
            {
                // A single rebuild keeps b's other parts and puts in the current where clause and
                // derived table.
                b = new StatementTable(b.y(), b.v(), b.f(), b.N(), (EFL) where, (StatementTable) derivedTable, (EFC) joinClause, b.Q());
            }
            return b;
        }

        protected override ERj Visit(ERj b)
        {
            object result;
            if (ContainsArithmetic(b))
            {
                ExpressionRewriter rewriter = new ArithmeticFunctionRewriter();
                rewriter.Apply(b);
                result = (ERj) rewriter.Result();
            }
            else if (b is EFR && StringTools.Fb("IF", b.f()))
            {
                // An IF call with arguments [c, a, b] becomes CASE with [null, c, a, b], keeping
                // the P() value.
                EFR function = (EFR) b;
                CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
                arguments.Add(null);
                using (CloneableListEnumerator<SqlExpressionNode> enumerator = (CloneableListEnumerator<SqlExpressionNode>) function.K().g())
                {
                    while (enumerator.MoveNext())
                    {
                        arguments.Add(enumerator.i as SqlExpressionNode);
                    }
                }
                result = new EFR("CASE", function.P(), arguments);
            }
            else if (Edp.MQ(b))
            {
                EFR function = (EFR) b;
                // Only a call with exactly one argument, where that argument is a NEGATE call, is
                // reshaped. MIN(NEGATE(x)) becomes NEGATE(MAX(x)), MAX(NEGATE(x)) becomes
                // NEGATE(MIN(x)), and any other accepted name F gives NEGATE(F(x)).
                if (1 == function.K().v() && function.K().u(0) is EFR)
                {
                    EFR inner = (EFR) function.K().u(0);
                    if (StringTools.Fb("NEGATE", inner.f()))
                    {
                        object operand = inner.K().u(0);
                        if (StringTools.Fb("MIN", function.f()))
                        {
                            function = new EFR("MAX", function.P(), function.K());
                            function.K().D(0, (SqlExpressionNode) operand);
                        }
                        else if (StringTools.Fb("MAX", function.f()))
                        {
                            function = new EFR("MIN", function.P(), function.K());
                            function.K().D(0, (SqlExpressionNode) operand);
                        }
                        else
                        {
                            function.K().D(0, (SqlExpressionNode) operand);
                        }
                        // Slot 0 of the outer call now holds x, and slot 0 of the inner argument
                        // list receives the outer call. The returned NEGATE is built over that
                        // list and carries the outer call's P() value.
                        inner.K().D(0, function);
                        result = new EFR("NEGATE", function.P(), inner.K());
                    }
                    else
                    {
                        result = base.Visit(b);
                    }
                }
                else
                {
                    // Calls with any other argument shape are returned without visiting their
                    // arguments.
                    result = b;
                }
            }
            else
            {
                result = b;
            }
            return (ERj) result;
        }
    }
}
