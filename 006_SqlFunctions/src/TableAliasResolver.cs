/*
 * Resolves table-qualified column references through a map from upper-cased table alias to that
 * alias's columns. For a general column whose alias is in the map, FindColumn picks the listed
 * column named like the reference, and the reference is rebuilt according to _clause. ORDER BY
 * items are routed through the same column visit.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal sealed class TableAliasResolver : SqlModifier {
        /// <summary>
        /// Keys are looked up after ToUpperInvariant, so they have to be stored upper-cased to be
        /// found.
        /// </summary>
        private TypedHashtable<string, SqlCollection<SqlColumn>> aliasColumns;
        public TableAliasResolver(TypedHashtable<string, SqlCollection<SqlColumn>> c) {
            aliasColumns = c;
        }

        protected override SqlColumn Visit(SqlColumn c) {
            SqlGeneralColumn e;
            string g, h;
            SqlColumn i;
            bool m = !(c is SqlGeneralColumn);
            if (!m) {
                e = (SqlGeneralColumn)c;
                m = e.GetTable() == null;
                if (!m) {
                    g = e.GetTable().GetAlias();
                    h = Utilities.ToUpperInvariant(g);
                    m = !aliasColumns.ContainsKey(h);
                    if (!m) {
                        i = FindColumn(e, aliasColumns.Get(h));
                        // Nothing changes unless a listed column matches and has a table. In
                        // COLUMNS the reference takes that column's table and keeps its own name
                        // and alias. In CRITERIA and HAVING it becomes the listed column's table
                        // and name. In any other clause, ORDER BY included, it is replaced by a
                        // column built from only the reference's alias.
                        m = i == null || i.GetTable() == null;
                        if (!m) {
                            m = !(_clause == CLAUSE_TYPE.COLUMNS);
                            if (!m) {
                                c = e.HasAlias()
                                    ? new SqlGeneralColumn(i.GetTable(), e.GetColumnName(), e.GetAlias())
                                    : new SqlGeneralColumn(i.GetTable(), e.GetColumnName());
                            } else {
                                m = _clause != CLAUSE_TYPE.CRITERIA && !(_clause == CLAUSE_TYPE.HAVING);
                                if (!m) {
                                    c = new SqlGeneralColumn(i.GetTable(), i.GetColumnName());
                                } else {
                                    c = new SqlGeneralColumn(e.GetAlias());
                                }
                            }
                        }
                    }
                }
            }

            return c;
        }

        protected override SqlOrderSpec Visit(SqlOrderSpec c) {
            SqlColumn e;
            SqlOrderSpec g;
            // Outside ORDER BY, or when the item is not a column, the spec is returned unchanged.
            // Otherwise it is rebuilt with the same order and null-ordering settings.
            bool h = !(_clause == CLAUSE_TYPE.ORDERBY);
            if (!h) {
                h = !(c.GetExpr() is SqlColumn);
                if (!h) {
                    e = Visit((SqlColumn)c.GetExpr());
                    c = new SqlOrderSpec(e, c.GetOrder(), c.IsNullsFirst(), c.HasNulls());
                }
            }

            g = c;
            return g;
        }

        /// <summary>
        /// Returns the first listed column whose name or alias matches the reference's name under
        /// EqualsIgnoreCase2, or null when none matches or the list is empty.
        /// </summary>
        private SqlColumn FindColumn(SqlColumn c, SqlCollection<SqlColumn> e) {
            SqlColumn g = null;
            SqlColumn i;
            bool m;
            foreach (SqlColumn h in e) {
                m = !Utilities.EqualsIgnoreCase2(c.GetColumnName(), h.GetColumnName()) && !Utilities.EqualsIgnoreCase2(c.GetColumnName(), h.GetAlias());
                if (!m) {
                    g = h;
                    break;
                }
            }

            i = g;
            return i;
        }
    }
}
