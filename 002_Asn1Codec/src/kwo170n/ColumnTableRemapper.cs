/*
 * Moves column references onto another table, acting as an nvg visitor whose inherited dbf setting
 * picks the mapping. With dbf cV.h or cV.W, each EFg is rebuilt on the stored table, keeping only
 * its f() value. With cV.f or cV.i, it is passed to Edp.P together with dbg.nt(). ERO and ERM
 * conditions are returned without being visited.
 */
namespace kwo170n
{
    internal sealed class ColumnTableRemapper : nvg
    {
        private StatementTable table;

        public ColumnTableRemapper(StatementTable b)
        {
            this.table = b;
        }

        protected override ERj Visit(ERj b)
        {
            if (b is EFg)
            {
                object column = b;
                if (dbf == nvg.cV.h || dbf == nvg.cV.W)
                {
                    b = new EFg(this.table, (column as ERj).f());
                }
                else if (dbf == nvg.cV.f)
                {
                    b = Edp.P(column as ERj, dbg.nt());
                }
                else if (dbf == nvg.cV.i)
                {
                    b = Edp.P(column as ERj, dbg.nt());
                }
            }
            else if (!(b is EFY || b is ERi) && b is EFR && dbf == nvg.cV.h)
            {
                EFR function = (EFR) b;
                CloneableList<SqlExpressionNode> arguments = new CloneableList<SqlExpressionNode>();
                using (CloneableListEnumerator<SqlExpressionNode> enumerator = (CloneableListEnumerator<SqlExpressionNode>) function.K().g())
                {
                    while (enumerator.MoveNext())
                    {
                        arguments.Add(this.Visit(enumerator.i as SqlExpressionNode));
                    }
                }
                b = new EFR(function.f(), arguments);
            }
            return b;
        }

        protected override EFB Visit(EFB b)
        {
            // Under cV.f, the EFB's ERj part is remapped through the column branch above, and the
            // other three parts are carried over.
            if (dbf == nvg.cV.f && b.v() is ERj)
            {
                SqlExpressionNode visited = this.Visit((ERj) b.v());
                b = new EFB((ERj) visited, b.D(), b.T(), b.X());
            }
            return b;
        }

        protected override ERQ Visit(ERQ b)
        {
            object result;
            if (b is ERO)
            {
                result = b;
            }
            else if (b is ERM)
            {
                result = b;
            }
            else
            {
                result = base.Visit(b);
            }
            return (ERQ) result;
        }
    }
}
