/*
 * Provides the base walk over columns and condition trees from which several rewriters here
 * derive. Callers run Rewrite and then read GetRewritten. RewriteExpression dispatches columns to
 * RewriteColumn and condition nodes to RewriteConditionNode, and each kind-specific virtual method
 * returns either the same object or a new one, which is how a change is reported upward. State
 * records what kind of expression the walk started from and is switched to Formula while formula
 * parameters are rewritten, so overrides can act differently inside function arguments.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal abstract partial class SqlExpressionRewriter {
        protected internal SqlExpression Expression;
        /// <summary>
        /// State is None until the first RewriteExpression call that sees a column or condition,
        /// then Column or Condition, and Formula only during formula parameters. Rewrite does not
        /// reset it, so an instance used for several Rewrite calls keeps the state set by the
        /// first.
        /// </summary>
        protected internal RewriteState State;
        private SqlExpression rewritten;

        protected internal SqlExpressionRewriter() {
            State = RewriteState.None;
        }

        /// <summary>
        /// Returns true when the result is a different object from the input, so a new but equal
        /// tree still counts as a change.
        /// </summary>
        protected internal bool Rewrite(SqlExpression c) {
            Expression = c;
            rewritten = RewriteExpression(Expression);
            return !(rewritten == Expression);
        }

        protected internal SqlExpression GetRewritten() {
            return rewritten;
        }

        /// <summary>
        /// Only columns and condition nodes are dispatched; any other expression is returned
        /// unchanged.
        /// </summary>
        protected internal virtual SqlExpression RewriteExpression(SqlExpression c) {
            SqlExpression e = c;
            SqlExpression g;
            bool i = !(c is SqlColumn);
            if (!i) {
                i = !(State == RewriteState.None);
                if (!i) {
                    State = RewriteState.Column;
                }

                e = RewriteColumn((SqlColumn)c);
            } else {
                i = !(c is SqlConditionNode);
                if (!i) {
                    i = !(State == RewriteState.None);
                    if (!i) {
                        State = RewriteState.Condition;
                    }

                    e = RewriteConditionNode((SqlConditionNode)c);
                }
            }

            g = e;
            return g;
        }

        /// <summary>
        /// Kinds are tested in the order general, formula, operation, constant, subquery, and a
        /// column of any other kind is returned as is.
        /// </summary>
        protected internal virtual SqlColumn RewriteColumn(SqlColumn c) {
            SqlColumn e = c;
            SqlColumn g;
            bool i = !(c is SqlGeneralColumn);
            if (!i) {
                e = RewriteGeneralColumn((SqlGeneralColumn)c);
            } else {
                i = !(c is SqlFormulaColumn);
                if (!i) {
                    e = RewriteFormulaColumn((SqlFormulaColumn)c);
                } else {
                    i = !(c is SqlOperationColumn);
                    if (!i) {
                        e = RewriteOperationColumn((SqlOperationColumn)c);
                    } else {
                        i = !(c is SqlConstantColumn);
                        if (!i) {
                            e = RewriteConstantColumn((SqlConstantColumn)c);
                        } else {
                            i = !(c is SqlSubQueryColumn);
                            if (!i) {
                                e = RewriteSubQueryColumn((SqlSubQueryColumn)c);
                            }
                        }
                    }
                }
            }

            g = e;
            return g;
        }

        protected internal virtual SqlColumn RewriteGeneralColumn(SqlGeneralColumn c) {
            return c;
        }

        /// <summary>
        /// Parameters are rewritten with State set to Formula, and the previous state is restored
        /// afterwards, so nested formulas also see Formula. A new SqlFormulaColumn is always
        /// returned even when no parameter changed. Example: SUM(x) on a fresh instance sets State
        /// to Column, then Formula while x is visited, then back to Column.
        /// </summary>
        protected internal virtual SqlColumn RewriteFormulaColumn(SqlFormulaColumn c) {
            SqlCollection<SqlExpression> e = new SqlCollection<SqlExpression>();
            RewriteState g = State;
            State = RewriteState.Formula;
            SqlExpression l;
            SqlColumn m, n;
            foreach (SqlExpression i in c.GetParameters()) {
                l = RewriteExpression(i);
                e.Add(l);
            }

            State = g;
            m = new SqlFormulaColumn(c.GetColumnName(), c.GetAlias(), e);
            n = m;
            return n;
        }

        /// <summary>
        /// The original column comes back only when both rewritten operands are the same objects.
        /// Otherwise a new operation expression and column are built with the same operator and
        /// alias.
        /// </summary>
        protected internal virtual SqlColumn RewriteOperationColumn(SqlOperationColumn c) {
            SqlOperationExpression e = (SqlOperationExpression)c.GetExpr();
            SqlOperationExpression g = e;
            SqlExpression i = e.GetLeft();
            SqlExpression l = e.GetRight();
            SqlExpression m = RewriteExpression(i);
            SqlExpression n = RewriteExpression(l);
            SqlColumn p;
            bool q = m == i && n == l;
            if (!q) {
                g = new SqlOperationExpression(e.GetOperator(), m, n);
            }

            q = g == e;
            if (!q) {
                p = new SqlOperationColumn(c.GetAlias(), g);
            } else {
                p = c;
            }

            return p;
        }

        protected internal virtual SqlColumn RewriteSubQueryColumn(SqlSubQueryColumn c) {
            return c;
        }

        protected internal virtual SqlColumn RewriteConstantColumn(SqlConstantColumn c) {
            return c;
        }

        /// <summary>
        /// Each node kind is rebuilt only when a rewritten side differs by reference, so an
        /// unchanged subtree keeps its identity and Rewrite reports no change for it. Other node
        /// kinds are returned as is.
        /// </summary>
        protected internal virtual SqlConditionNode RewriteConditionNode(SqlConditionNode c) {
            SqlCondition e;
            SqlExpression g, i, l, m;
            SqlCriteria n;
            SqlConditionNot p;
            SqlExpression q;
            SqlConditionNode r;
            bool s = !(c is SqlCondition);
            if (!s) {
                e = (SqlCondition)c;
                g = e.GetLeft();
                i = RewriteExpression(g);
                l = e.GetRight();
                m = RewriteExpression(l);
                s = i == g && m == l;
                if (!s) {
                    c = new SqlCondition(i, e.GetLogicOp(), m);
                }
            } else {
                s = !(c is SqlCriteria);
                if (!s) {
                    n = (SqlCriteria)c;
                    g = n.GetLeft();
                    i = RewriteExpression(g);
                    l = n.GetRight();
                    m = RewriteExpression(l);
                    s = i == g && m == l;
                    if (!s) {
                        c = new SqlCriteria(i, n.GetOperator(), n.GetCustomOp(), m, n.GetEscape());
                    }
                } else {
                    s = !(c is SqlConditionNot);
                    if (!s) {
                        p = (SqlConditionNot)c;
                        q = RewriteExpression(p.GetCondition());
                        s = q == p.GetCondition();
                        if (!s) {
                            c = new SqlConditionNot(q);
                        }
                    }
                }
            }

            r = c;
            return r;
        }
    }
}
