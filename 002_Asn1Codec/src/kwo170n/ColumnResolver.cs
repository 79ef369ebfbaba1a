/*
 * Re-resolves column references against the entries of a statement table. For each EFg, EdM.g
 * selects a node from sourceTable.u().nt(). Resolve then merges that node with the original
 * reference, taking the table, P() value and sometimes the f() value from the reference.
 * Conditions are rebuilt with both sides sent through the inherited dispatcher. The inherited
 * scope field changes how columns inside function arguments are treated.
 */
namespace kwo170n
{
    internal sealed class ColumnResolver : ExpressionRewriter
    {
        internal StatementTable sourceTable;

        protected internal ColumnResolver(StatementTable b)
        {
            this.sourceTable = b;
        }

        protected internal override ERj Rewrite(EFg b)
        {
            object result = b;
            SqlExpressionNode resolved = EdM.g(b, this.sourceTable.u().nt());
            // An Egi reference is resolved only outside function arguments; inside one it is kept
            // unchanged.
            if (b is Egi)
            {
                if (this.scope != ExpressionRewriter.Scope.FunctionArgument)
                {
                    result = ColumnResolver.Resolve((ERj) resolved, b);
                }
            }
            else if ((ERj) resolved != null)
            {
                result = ColumnResolver.Resolve((ERj) resolved, b);
                // Inside a function argument, a resolved EFg whose nb() is true is rebuilt from
                // its table and f() value alone, dropping its P() value.
                if (this.scope == ExpressionRewriter.Scope.FunctionArgument && (result as ERj).nb() && (result as ERj) is EFg)
                {
                    result = new EFg(((ERj) result).no(), (result as ERj).f());
                }
            }
            return result as ERj;
        }

        protected internal override ERQ Rewrite(ERQ b)
        {
            object result = b;
            // Unlike the base rewriter, each branch builds a new node even when nothing changed.
            // So Apply reports a change for any ERB, ERX or ERC; other condition kinds come back
            // as they are.
            if (b is ERB)
            {
                ERB binary = (ERB) b;
                object left = ((ExpressionRewriter) this).Rewrite(binary.v());
                object right = ((ExpressionRewriter) this).Rewrite(binary.X());
                result = new ERB(left as SqlExpressionNode, binary.T(), (SqlExpressionNode) right);
            }
            else if (b is ERX)
            {
                ERX comparison = (ERX) b;
                object left = ((ExpressionRewriter) this).Rewrite(comparison.Q());
                object right = ((ExpressionRewriter) this).Rewrite(comparison.J());
                result = new ERX((SqlExpressionNode) left, comparison.a(), comparison.B(), right as SqlExpressionNode, comparison.WQ());
            }
            else if (b is ERC)
            {
                ERC negation = (ERC) b;
                result = new ERC(((ExpressionRewriter) this).Rewrite(negation.L()));
            }
            return (ERQ) result;
        }

        /// <summary>
        /// Merges a resolved node b with the original reference c. The kind of b decides the shape
        /// of the result, and c supplies the table and P() value. When c is null, every known kind
        /// returns b.nY() instead, and b of any other kind is returned as is.
        /// </summary>
        private static ERj Resolve(ERj b, ERj c)
        {
            object result = b;
            if (b is EFg)
            {
                if (c != null)
                {
                    if (c is Egi)
                    {
                        // When both b and c are Egi, b is returned unchanged.
                        if (!(b is Egi))
                        {
                            if (c.no() != null)
                            {
                                object table = c.no();
                                if (b.no() != null)
                                {
                                    // The table of c is used unless b has a table whose P()
                                    // differs from c's; in that case b's table is used.
                                    if (!StringTools.Fb(((StatementTable) b.no()).P(), ((StatementTable) c.no()).P()))
                                    {
                                        table = b.no();
                                    }
                                }
                                if (b.nb())
                                {
                                    result = new EFg(table as StatementTable, b.f(), b.P());
                                }
                                else
                                {
                                    result = new EFg(table as StatementTable, b.f());
                                }
                            }
                            else
                            {
                                // Without a table on c, b is returned as it stands.
                                result = b;
                            }
                        }
                    }
                    else
                    {
                        // For a non-Egi reference, c's table is always used. When c.nb() holds,
                        // c's P() becomes the alias; otherwise the alias candidate is c's f().
                        object table = c.no();
                        if (c.nb())
                        {
                            result = new EFg(table as StatementTable, b.f(), c.P());
                        }
                        else
                        {
                            bool useAlias = true;
                            object name = b.f();
                            object alias = c.f();
                            // When StringEqualsProxy.Q returns true for b's f() and c's f(), the
                            // alias is left off; otherwise the new column carries c's f() as
                            // alias.
                            if (StringEqualsProxy.Q<string, string>(name as string, (string) alias, 738, 728))
                            {
                                useAlias = false;
                            }
                            if (useAlias)
                            {
                                result = new EFg((StatementTable) table, name as string, alias as string);
                            }
                            else
                            {
                                result = new EFg((StatementTable) table, name as string);
                            }
                        }
                    }
                }
                else
                {
                    result = (ERj) b.nY();
                }
            }
            else if (b is EFR)
            {
                EFR function = (EFR) b;
                if (c != null)
                {
                    CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
                    // One TableQualifier serves all arguments, since each Apply call replaces the
                    // stored input and result. Each argument is re-pointed at c's table.
                    TableQualifier qualifier = new TableQualifier(c.no());
                    using (CloneableListEnumerator<SqlExpressionNode> enumerator = (CloneableListEnumerator<SqlExpressionNode>) function.K().g())
                    {
                        while (enumerator.MoveNext())
                        {
                            qualifier.Apply(enumerator.i as SqlExpressionNode);
                            object argument = qualifier.Result();
                            arguments.Add(argument as SqlExpressionNode);
                        }
                    }
                    result = new EFR(b.f(), c.P(), arguments);
                }
                else
                {
                    result = (ERj) b.nY();
                }
            }
            else if (b is ERi)
            {
                if (c != null)
                {
                    result = new ERi(c.P(), (EgM) b.nj());
                }
                else
                {
                    result = (ERj) b.nY();
                }
            }
            else if (b is EFY)
            {
                if (c != null)
                {
                    TableQualifier qualifier = new TableQualifier(c.no());
                    qualifier.Apply(b);
                    ERj qualified = (EFY) qualifier.Result();
                    // The qualifier runs on the whole EFY. Its inner EFa is then wrapped in a new
                    // EFY that carries c's P() value.
                    result = new EFY(c.P(), (EFa) ((EFY) qualified).nj());
                }
                else
                {
                    result = (ERj) b.nY();
                }
            }
            else if (b is EgE)
            {
                if (c != null)
                {
                    result = new EgE(c.P(), (EgR) b.nj());
                }
                else
                {
                    result = (ERj) b.nY();
                }
            }
            return result as ERj;
        }
    }
}
