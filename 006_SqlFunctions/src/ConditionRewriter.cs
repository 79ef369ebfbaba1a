/*
 * Rewrites a query so that operation columns and expressions inside columns and conditions are
 * passed through FormulaRewriter, and reshapes IF formulas and some single-argument formulas. The
 * Visit overrides handle columns, condition nodes and tables. Condition nodes are rewritten only
 * when ConditionContainsOperation finds an operation. A table holding a subquery gets a fresh
 * ConditionRewriter run over a new SqlParser for that query, and nested and joined tables are
 * visited recursively. Each FormulaRewriter is created for one expression and read back through
 * GetRewritten after Rewrite.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class ConditionRewriter : SqlModifier {
        /// <summary>
        /// Operation columns and operation expressions count directly. Formula parameters are
        /// searched depth-first, skipping nulls and stopping at the first hit. Condition nodes are
        /// delegated to ConditionContainsOperation. Any other expression kind yields false, so it
        /// is not searched further.
        /// </summary>
        private static bool ContainsOperation(SqlExpression c) {
            bool e = false;
            SqlFormulaColumn g;
            bool i;
            bool l = !(c is SqlOperationColumn);
            if (!l) {
                e = true;
            } else {
                l = !(c is SqlOperationExpression);
                if (!l) {
                    e = true;
                } else {
                    l = !(c is SqlFormulaColumn);
                    if (!l) {
                        g = (SqlFormulaColumn)c;
                        foreach (SqlExpression se in g.GetParameters()) {
                            l = !(se == null);
                            if (!l) {
                                continue;
                            }

                            e = ContainsOperation(se);
                            l = !e;
                            if (!l) {
                                break;
                            }
                        }
                    } else {
                        l = !(c is SqlConditionNode);
                        if (!l) {
                            e = ConditionContainsOperation((SqlConditionNode)c);
                        }
                    }
                }
            }

            i = e;
            return i;
        }

        /// <summary>
        /// A criteria matches when either side holds an operation. A binary condition checks its
        /// left side first and checks the right only when the left has none. Both sides are cast to
        /// SqlConditionNode, so a SqlCondition reaching here has to hold condition nodes on each
        /// side. Any other node kind gives false.
        /// </summary>
        private static bool ConditionContainsOperation(SqlConditionNode c) {
            bool e = false;
            SqlCriteria g;
            SqlExpression h, i;
            SqlCondition l;
            bool n;
            bool p = !(c is SqlCriteria);
            if (!p) {
                g = (SqlCriteria)c;
                h = g.GetLeft();
                i = g.GetRight();
                p = !ContainsOperation(h) && !ContainsOperation(i);
                if (!p) {
                    e = true;
                }
            } else {
                p = !(c is SqlCondition);
                if (!p) {
                    l = (SqlCondition)c;
                    e = ConditionContainsOperation((SqlConditionNode)l.GetLeft());
                    p = e;
                    if (!p) {
                        e = ConditionContainsOperation((SqlConditionNode)l.GetRight());
                    }
                }
            }

            n = e;
            return n;
        }

        /// <summary>
        /// A criteria always becomes a new SqlCriteria that keeps its operator, custom operator and
        /// escape; only the sides holding an operation are replaced by FormulaRewriter output. A
        /// binary condition always becomes a new SqlCondition, and only condition-node sides that
        /// hold an operation are recursed into. Non-condition sides are kept, and other node kinds
        /// come back unchanged.
        /// </summary>
        private static SqlConditionNode RewriteOperations(SqlConditionNode c) {
            SqlConditionNode e = c;
            SqlCriteria g;
            SqlExpression h;
            FormulaRewriter i;
            SqlExpression l;
            SqlCondition n;
            SqlConditionNode p;
            bool r = !(c is SqlCriteria);
            if (!r) {
                g = (SqlCriteria)c;
                h = g.GetLeft();
                r = !ContainsOperation(h);
                if (!r) {
                    i = new FormulaRewriter();
                    i.Rewrite(h);
                    h = i.GetRewritten();
                }

                l = g.GetRight();
                r = !ContainsOperation(l);
                if (!r) {
                    i = new FormulaRewriter();
                    i.Rewrite(l);
                    l = i.GetRewritten();
                }

                e = new SqlCriteria(h, g.GetOperator(), g.GetCustomOp(), l, g.GetEscape());
            } else {
                r = !(c is SqlCondition);
                if (!r) {
                    n = (SqlCondition)c;
                    h = n.GetLeft();
                    r = !(h is SqlConditionNode);
                    if (!r) {
                        r = !ConditionContainsOperation((SqlConditionNode)h);
                        if (!r) {
                            h = RewriteOperations((SqlConditionNode)h);
                        }
                    }

                    l = n.GetRight();
                    r = !(l is SqlConditionNode);
                    if (!r) {
                        r = !ConditionContainsOperation((SqlConditionNode)l);
                        if (!r) {
                            l = RewriteOperations((SqlConditionNode)l);
                        }
                    }

                    e = new SqlCondition(h, n.GetLogicOp(), l);
                }
            }

            p = e;
            return p;
        }

        /// <summary>
        /// The check runs first, so a condition without operations is returned as the very same
        /// object rather than as a rebuilt copy.
        /// </summary>
        protected override SqlConditionNode Visit(SqlConditionNode c) {
            SqlConditionNode e;
            bool g = !ConditionContainsOperation(c);
            if (!g) {
                c = RewriteOperations(c);
            }

            e = c;
            return e;
        }

        /// <summary>
        /// The table counts as changed if Modify reports a change for its subquery, if its nested
        /// join comes back as a different object, or if its join's table does. Any of these
        /// rebuilds the SqlTable with the same catalog, schema, name, alias, query object and
        /// table-valued function.
        /// </summary>
        protected override SqlTable Visit(SqlTable c) {
            SqlQueryStatement e = c.GetQuery();
            SqlTable g = c.GetNestedJoin();
            SqlJoin h = c.GetJoin();
            bool i = false;
            SqlModifier l;
            SqlTable n, p, r;
            bool s = e == null;
            if (!s) {
                // The subquery gets its own rewriter and parser, so it is processed as a separate
                // query. The same query object is then handed to the rebuilt table.
                l = new ConditionRewriter();
                i = l.Modify(new SqlParser(e));
            }

            s = g == null;
            if (!s) {
                n = Visit(g);
                s = n == g;
                if (!s) {
                    g = n;
                    i = true;
                }
            }

            s = h == null;
            if (!s) {
                // Only the joined table is visited. The join condition goes to the new SqlJoin as
                // it was, together with the join type and the IsEach and HasOuter flags.
                p = Visit(h.GetTable());
                s = p == h.GetTable();
                if (!s) {
                    h = new SqlJoin(h.GetJoinType(), p, h.GetCondition(), h.IsEach(), h.HasOuter());
                    i = true;
                }
            }

            s = !i;
            if (!s) {
                c = new SqlTable(c.GetCatalog(), c.GetSchema(), c.GetName(), c.GetAlias(), h, g, e,
                    c.GetTableValueFunction());
            }

            r = c;
            return r;
        }

        /// <summary>
        /// Three cases are checked in order. A column holding an operation is fully rewritten by
        /// FormulaRewriter and cast back to SqlColumn. Otherwise an IF formula (name compared
        /// ignoring case) becomes a CASE formula with a null first parameter followed by the IF
        /// parameters: IF(a, b, c) AS x gives CASE(null, a, b, c) AS x. Otherwise columns accepted
        /// by ColumnRewriter.uH are examined for a single formula argument, and everything else is
        /// returned unchanged.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn c) {
            FormulaRewriter e;
            SqlFormulaColumn g;
            SqlCollection<SqlExpression> h;
            SqlFormulaColumn l, n, p;
            SqlExpression r;
            SqlColumn s;
            bool u = !ContainsOperation(c);
            if (!u) {
                e = new FormulaRewriter();
                e.Rewrite(c);
                s = (SqlColumn)e.GetRewritten();
            } else {
                u = !(c is SqlFormulaColumn) || !Utilities.EqualsIgnoreCase("IF", c.GetColumnName());
                if (!u) {
                    g = (SqlFormulaColumn)c;
                    h = new SqlCollection<SqlExpression>();
                    h.Add(null);
                    foreach (SqlExpression se in g.GetParameters()) {
                        h.Add(se);
                    }

                    l = new SqlFormulaColumn("CASE", g.GetAlias(), h);
                    s = l;
                } else {
                    u = !ColumnRewriter.uH(c);
                    if (!u) {
                        n = (SqlFormulaColumn)c;
                        // Any other shape than exactly one parameter that is itself a formula is
                        // returned as is. A single formula argument not named NEGATE goes to
                        // base.Visit.
                        u = 1 != n.GetParameters().Size() || !(n.GetParameters().Get(0) is SqlFormulaColumn);
                        if (!u) {
                            p = (SqlFormulaColumn)n.GetParameters().Get(0);
                            u = !Utilities.EqualsIgnoreCase("NEGATE", p.GetColumnName());
                            if (!u) {
                                // NEGATE is moved outward and MIN and MAX swap. MIN(NEGATE(x)) AS
                                // m becomes NEGATE(MAX(x)) AS m, MAX(NEGATE(x)) becomes
                                // NEGATE(MIN(x)), and any other name f gives NEGATE(f(x)). The
                                // inner formula gets the old parameter list with its first entry
                                // set to x, and the outer NEGATE takes the original alias.
                                r = p.GetParameters().Get(0);
                                u = !Utilities.EqualsIgnoreCase("MIN", n.GetColumnName());
                                if (!u) {
                                    n = new SqlFormulaColumn("MAX", n.GetAlias(), n.GetParameters());
                                    n.GetParameters().Set(0, r);
                                } else {
                                    u = !Utilities.EqualsIgnoreCase("MAX", n.GetColumnName());
                                    if (!u) {
                                        n = new SqlFormulaColumn("MIN", n.GetAlias(), n.GetParameters());
                                        n.GetParameters().Set(0, r);
                                    } else {
                                        n.GetParameters().Set(0, r);
                                    }
                                }

                                p.GetParameters().Set(0, n);
                                p = new SqlFormulaColumn("NEGATE", n.GetAlias(), p.GetParameters());
                                s = p;
                            } else {
                                s = base.Visit(c);
                            }
                        } else {
                            s = c;
                        }
                    } else {
                        s = c;
                    }
                }
            }

            return s;
        }
    }
}
