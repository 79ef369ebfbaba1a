/*
 * Remaps column references through a map of column lists keyed by table name, acting as an nvg
 * visitor. For an EFg with a table, the table's N() value is passed through StringTools.Kr to form
 * the key. The first listed column whose f() or P() matches the column's f() is looked up. The
 * column is then rebuilt on that match's table, in a form chosen by the inherited dbf setting. EFB
 * nodes are revisited only when dbf is cV.f.
 */
namespace kwo170n
{
    internal sealed class ColumnAliasResolver : nvg
    {
        private nXd.acn tableColumns = new nXd.acn();

        public ColumnAliasResolver(nn<string, CloneableList<ERj>> columnsByTable)
        {
            this.tableColumns.T = columnsByTable;
        }

        protected override ERj Visit(ERj b)
        {
            if (b is EFg)
            {
                EFg column = (EFg) b;
                if (column.no() != null)
                {
                    object tableName = column.no().N();
                    object key = StringTools.Kr((string) tableName);
                    // When the key is not in the map, the column is returned untouched.
                    if (OrdinalKeyList.b<object, System.Collections.Hashtable>(this.tableColumns.T, key as string, 723, '\u02D7'))
                    {
                        ERj match = this.FindColumn(column, this.tableColumns.T.e(key as string));
                        // A match that has no table of its own is also ignored, and the original
                        // column is kept.
                        if (match != null && match.no() != null)
                        {
                            if (dbf == nvg.cV.a)
                            {
                                b = column.nb() ? new EFg(match.no(), ((ERj) column).f(), column.P()) : new EFg(match.no(), ((ERj) column).f());
                            }
                            else if (dbf == nvg.cV.h || dbf == nvg.cV.W)
                            {
                                b = new EFg(match.no(), match.f());
                            }
                            else
                            {
                                // Any other dbf value builds a column from the original's P()
                                // value alone, with no table.
                                b = new EFg(column.P());
                            }
                        }
                    }
                }
            }
            return b;
        }

        protected override EFB Visit(EFB b)
        {
            if (dbf == nvg.cV.f && b.v() is ERj)
            {
                ERj visited = this.Visit((ERj) b.v());
                b = new EFB(visited, b.D(), b.T(), b.X());
            }
            return b;
        }

        private ERj FindColumn(ERj column, CloneableList<ERj> candidates)
        {
            ERj result = null;
            using (CloneableListEnumerator<ERj> enumerator = (CloneableListEnumerator<ERj>) candidates.g())
            {
                while (enumerator.MoveNext())
                {
                    ERj candidate = (ERj) enumerator.i;
                    // Only the first matching candidate is taken. The result is null when none
                    // match or the list is empty.
                    if (StringTools.Fg(column.f(), candidate.f()) || StringTools.Fg(column.f(), candidate.P()))
                    {
                        result = candidate;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
