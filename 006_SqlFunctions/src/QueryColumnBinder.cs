/*
 * Replaces column references that point at a derived table with the matching columns of that
 * table's subquery, so an outer reference is expressed through the inner select list.
 * RewriteGeneralColumn looks each reference up among Table.GetQuery().GetColumns() with
 * SqlQueryAnalyzer.FindMatchingColumn. It passes a match to MapColumn, which rebuilds the inner
 * column under the outer reference's alias or table. MapColumn uses TableAliasRebinder to point
 * formula and operation parameters at the outer table's alias. The inherited State decides how
 * wildcards and aliases are treated inside formula parameters.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class QueryColumnBinder : SqlExpressionRewriter {
        /// <summary>
        /// The derived table whose subquery supplies replacement columns. GetQuery() is read for
        /// every general column, so it must hold a query.
        /// </summary>
        internal SqlTable Table;

        protected internal QueryColumnBinder(SqlTable c) {
            this.Table = c;
        }

        /// <summary>
        /// Unmatched references are returned unchanged, and a wildcard is left alone inside formula
        /// parameters. A named reference with a match is always mapped. Inside formula parameters,
        /// a mapped general column that carries an alias is then rebuilt with only its table and
        /// name.
        /// </summary>
        protected internal override SqlColumn RewriteGeneralColumn(SqlGeneralColumn c) {
            SqlColumn e = c;
            SqlColumn g = SqlQueryAnalyzer.FindMatchingColumn(c, this.Table.GetQuery().GetColumns());
            SqlColumn i;
            bool l = !(c is SqlWildcardColumn);
            if (!l) {
                // Outside of function arguments a wildcard is mapped when a match is found.
                l = !(State == RewriteState.Formula);
                if (l && g != null) {
                    e = MapColumn(g, c);
                }
            } else {
                l = g == null;
                if (!l) {
                    e = MapColumn(g, c);
                    // Example: inside SUM(...), outer o.total matching inner column amount maps to
                    // o.amount AS total and then drops the alias to become o.amount.
                    l = State != RewriteState.Formula;
                    if (!l) {
                        l = !e.HasAlias();
                        if (!l) {
                            l = !(e is SqlGeneralColumn);
                            if (!l) {
                                e = new SqlGeneralColumn(e.GetTable(), e.GetColumnName());
                            }
                        }
                    }
                }
            }

            i = e;
            return i;
        }

        /// <summary>
        /// Unlike the base version, this always builds new nodes even when no side changed, so
        /// Rewrite on a condition reports a change every time. Both sides of criteria and binary
        /// conditions and the operand of a NOT go through RewriteExpression, so column references
        /// inside conditions are bound too. Other node kinds are returned as is.
        /// </summary>
        protected internal override SqlConditionNode RewriteConditionNode(SqlConditionNode c) {
            SqlConditionNode e = c;
            SqlCondition g;
            SqlExpression i, l;
            SqlCriteria m;
            SqlConditionNot n;
            SqlConditionNode p;
            bool q = !(c is SqlCondition);
            if (!q) {
                g = (SqlCondition)c;
                i = RewriteExpression(g.GetLeft());
                l = RewriteExpression(g.GetRight());
                e = new SqlCondition(i, g.GetLogicOp(), l);
            } else {
                q = !(c is SqlCriteria);
                if (!q) {
                    m = (SqlCriteria)c;
                    i = RewriteExpression(m.GetLeft());
                    l = RewriteExpression(m.GetRight());
                    e = new SqlCriteria(i, m.GetOperator(), m.GetCustomOp(), l, m.GetEscape());
                } else {
                    q = !(c is SqlConditionNot);
                    if (!q) {
                        n = (SqlConditionNot)c;
                        e = new SqlConditionNot(RewriteExpression(n.GetCondition()));
                    }
                }
            }

            p = e;
            return p;
        }

        /// <summary>
        /// c is the matched inner column and e the outer reference. A null e yields a clone of c
        /// for every kind handled here, and kinds not handled here come back as c itself.
        /// </summary>
        private static SqlColumn MapColumn(SqlColumn c, SqlColumn e) {
            SqlColumn g = c;
            SqlTable i, l, m, n;
            bool p;
            string q, r;
            SqlFormulaColumn s;
            SqlCollection<SqlExpression> w;
            TableAliasRebinder z;
            SqlExpression ah;
            SqlOperationColumn ai;
            SqlColumn al;
            bool am = !(c is SqlGeneralColumn);
            if (!am) {
                am = e == null;
                if (!am) {
                    // For a wildcard reference, a wildcard inner column is returned as is. A named
                    // inner column keeps its name and alias and takes e's table, unless both
                    // tables are present and their valid names differ ignoring case, in which case
                    // c's own table stays. If e has no table, c is returned unchanged.
                    am = !(e is SqlWildcardColumn);
                    if (!am) {
                        am = !(c is SqlWildcardColumn);
                        if (!am) {
                        } else {
                            am = e.GetTable() == null;
                            if (!am) {
                                i = e.GetTable();
                                am = c.GetTable() == null;
                                if (!am) {
                                    l = c.GetTable();
                                    m = e.GetTable();
                                    am = Utilities.EqualsIgnoreCase(l.GetValidName(), m.GetValidName());
                                    if (!am) {
                                        i = c.GetTable();
                                    }
                                }

                                am = !c.HasAlias();
                                if (!am) {
                                    g = new SqlGeneralColumn(i, c.GetColumnName(), c.GetAlias());
                                } else {
                                    g = new SqlGeneralColumn(i, c.GetColumnName());
                                }
                            } else {
                                g = c;
                            }
                        }
                    } else {
                        n = null;
                        am = !(c.GetTable() == null);
                        if (!am) {
                            n = e.GetTable();
                        } else {
                            n = e.GetTable();
                        }

                        // For a named reference, e's alias wins. Without one, e's column name
                        // becomes the alias whenever it differs from the inner name under ordinal,
                        // case-sensitive comparison: inner CustId referenced as o.custid gives
                        // o.CustId AS custid, while o.CustId gives plain o.CustId.
                        am = !e.HasAlias();
                        if (!am) {
                            g = new SqlGeneralColumn(n, c.GetColumnName(), e.GetAlias());
                        } else {
                            p = true;
                            q = c.GetColumnName();
                            r = e.GetColumnName();
                            am = !q.Equals(r);
                            if (!am) {
                                p = false;
                            }

                            am = !p;
                            if (!am) {
                                g = new SqlGeneralColumn(n, q, r);
                            } else {
                                g = new SqlGeneralColumn(n, q);
                            }
                        }
                    }
                } else {
                    g = (SqlColumn)c.Clone();
                }
            } else {
                am = !(c is SqlFormulaColumn);
                if (!am) {
                    s = (SqlFormulaColumn)c;
                    am = e == null;
                    if (!am) {
                        w = new SqlCollection<SqlExpression>();
                        // One TableAliasRebinder rewrites each parameter, so references that name
                        // a table are pointed at e's table alias. The formula keeps c's name and
                        // takes e's alias.
                        z = new TableAliasRebinder(e.GetTable());
                        foreach (SqlExpression se in s.GetParameters()) {
                            z.Rewrite(se);
                            ah = z.GetRewritten();
                            w.Add(ah);
                        }

                        g = new SqlFormulaColumn(c.GetColumnName(), e.GetAlias(), w);
                    } else {
                        g = (SqlColumn)c.Clone();
                    }
                } else {
                    // Constant and subquery columns keep their expression object and only take e's
                    // alias.
                    am = !(c is SqlConstantColumn);
                    if (!am) {
                        am = e == null;
                        if (!am) {
                            g = new SqlConstantColumn(e.GetAlias(), (SqlValueExpression)c.GetExpr());
                        } else {
                            g = (SqlColumn)c.Clone();
                        }
                    } else {
                        am = !(c is SqlOperationColumn);
                        if (!am) {
                            am = e == null;
                            if (!am) {
                                // The whole operation column passes through the rebinder, and only
                                // its rewritten expression is kept, under e's alias.
                                z = new TableAliasRebinder(e.GetTable());
                                z.Rewrite(c);
                                ai = (SqlOperationColumn)z.GetRewritten();
                                g = new SqlOperationColumn(e.GetAlias(), (SqlOperationExpression)ai.GetExpr());
                            } else {
                                g = (SqlColumn)c.Clone();
                            }
                        } else {
                            am = !(c is SqlSubQueryColumn);
                            if (!am) {
                                am = e == null;
                                if (!am) {
                                    g = new SqlSubQueryColumn(e.GetAlias(), (SqlSubQueryExpression)c.GetExpr());
                                } else {
                                    g = (SqlColumn)c.Clone();
                                }
                            }
                        }
                    }
                }
            }

            al = g;
            return al;
        }
    }
}
