/*
 * Models one row change: R holds the before columns, S the after columns, n the table and e the
 * upsert flag. f uses which lists are filled to pick the SQL, either a parameterized statement on
 * the table or a row insert into its #Temp companion. Each builder writes a placeholder @_k into
 * the text and appends a matching parameter to D. Here k is D's count at that moment, so the
 * placeholders are numbered in the order they are written.
 */
using System;
using System.Data.Common;
using System.Xml.Serialization;

namespace WelviVel
{
    internal partial class nBa
    {
        public string n;
        public bool e;

        public string f(bool b)
        {
            // At least one of the two lists must be filled.
            if (S.h() == 0 && R.h() == 0)
            {
                throw new Exception("Unable to execute the command. Either 'after' or 'before' element must be presented.");
            }

            if (S.h() == 0)
            {
                // With only before columns the row is a delete; the staged form copies the before
                // values into #Temp, and the direct form deletes by them.
                return b ? BuildTempInsert(false) : BuildDelete();
            }

            // With after columns, the staged form copies the after values. Otherwise an upsert
            // flag or an empty before list gives an insert, and both lists filled give an update.
            return b ? BuildTempInsert(true) : (e || R.h() == 0 ? BuildInsert() : BuildUpdate());
        }

        private string BuildUpdate()
        {
            // WHERE is built first, so its parameters take the lower indexes. With D empty, before
            // columns id and x become @_0 and @_1, and the first SET value becomes @_2.
            string where = this.BuildWhere();
            EF assignments = new EF();
            nS<nBY> afterItems = S.x() as nS<nBY>;
            try
            {
                while (afterItems.MoveNext())
                {
                    nBY after = afterItems.i;
                    bool unchanged = false;
                    nS<nBY> beforeItems = R.x() as nS<nBY>;
                    try
                    {
                        while (beforeItems.MoveNext())
                        {
                            nBY before = beforeItems.i;
                            if (StringEqualsProxy.Q<string, string>(before.A, after.A, 760, 706))
                            {
                                // A column whose after value equals its before value is left out
                                // of SET. If every column is unchanged, the first after column is
                                // set to its own value below.
                                if (StringEqualsProxy.Q<string, string>(before.e, after.e, 529, 555))
                                {
                                    unchanged = true;
                                }
                                // Only the first before column with the same name is compared.
                                break;
                            }
                        }
                    }
                    finally
                    {
                        if (beforeItems != null)
                            ((System.IDisposable)beforeItems).Dispose();
                    }
                    if (unchanged)
                    {
                        continue;
                    }
                    if (assignments.x > 0)
                    {
                        assignments.l(",");
                    }
                    int index = D.h();
                    assignments.l("[").l(QuoteIdentifier(Q(after.A))).l("]").l("=").l("@_").l((object)index);
                    D.Add(new nBY(ConcatProxy.K<object, object>("_", index, 'Ŋ', 'ĵ'), Q(after.e)));
                }
            }
            finally
            {
                if (afterItems != null)
                    ((System.IDisposable)afterItems).Dispose();
            }
            if (assignments.x == 0)
            {
                // S is not empty here, because f calls BuildUpdate only when S has entries.
                nBY first = S.Get(0);
                int index = D.h();
                assignments.l("[").l(QuoteIdentifier(Q(first.A))).l("]").l("=").l("@_").l((object)index);
                D.Add(new nBY(ConcatProxy.K<object, object>("_", index, 'Ŋ', 'ĵ'), Q(first.e)));
            }
            EF sql = new EF();
            sql.l("UPDATE ").l("[").l(QuoteIdentifier(n)).l("]").l(" SET ").l(assignments).l(" WHERE ").l(where);
            return sql.ToString();
        }

        private string BuildInsert()
        {
            EF columns = new EF();
            EF values = new EF();
            nS<nBY> items = S.x() as nS<nBY>;
            try
            {
                while (items.MoveNext())
                {
                    nBY item = items.i;
                    if (columns.x > 0)
                    {
                        columns.l(",");
                        values.l(",");
                    }
                    // Columns and placeholders are written in S order, so the nth column pairs
                    // with the nth VALUES entry.
                    int index = D.h();
                    columns.l("[").l(QuoteIdentifier(Q(item.A))).l("]");
                    values.l("@_").l((object)index);
                    D.Add(new nBY(ConcatProxy.K<object, object>("_", index, 'Ë', '´'), Q(item.e)));
                }
            }
            finally
            {
                if (items != null)
                    ((System.IDisposable)items).Dispose();
            }
            EF sql = new EF();
            // The upsert flag e changes only the leading keyword; the column and value lists are
            // the same.
            sql.l(e ? "UPSERT" : "INSERT").l(" INTO [").l(QuoteIdentifier(n)).l("] ").l("(").l(nXk.Y<object>(columns, 31, 'R')).l(") ").l("VALUES(").l(nXk.Y<object>(values, 743, 'ʪ')).l(")");
            return sql.ToString();
        }

        /// <summary>
        /// Applied to every column name and value before use. When the three checks on b hold, it
        /// returns what Ek.M yields from index 1; otherwise it returns b unchanged.
        /// </summary>
        protected internal static string Q(string b)
        {
            if (aR.h<string>(b, 'ã', '\u0086') > 2 && Fwa.K<string, string>(b, "\"", '̹', 890) && FRC.F<string, string>(b, "\"", 983, 1005))
            {
                return Ek.M(b, 1, aR.h<string>(b, '͋', '̮') - 1);
            }
            return b;
        }

        private static string QuoteIdentifier(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }

        private string BuildTempInsert(bool isInsert)
        {
            EF sql = new EF();
            EF columns = new EF();
            EF values = new EF();
            // A staged insert or update copies the after values and a staged delete copies the
            // before values, matching the columns nBQ.i reads from #Temp.
            ng<nBY> source = isInsert ? S : R;
            nS<nBY> items = source.x() as nS<nBY>;
            try
            {
                while (items.MoveNext())
                {
                    nBY item = items.i;
                    if (columns.x > 0)
                    {
                        columns.l(",");
                        values.l(",");
                    }
                    columns.l("[").l(QuoteIdentifier(Q(item.A))).l("]");
                    int index = D.h();
                    values.l("@_").l((object)index);
                    D.Add(new nBY(ConcatProxy.K<object, object>("_", index, 'I', '6'), Q(item.e)));
                }
            }
            finally
            {
                if (items != null)
                    ((System.IDisposable)items).Dispose();
            }
            // The temp table name is the table name with #Temp added inside the same brackets, as
            // in [Orders#Temp].
            sql.l("INSERT INTO [").l(QuoteIdentifier(n)).l("#Temp").l("] ").l("(").l(nXk.Y<object>(columns, 17, '\\')).l(") ").l("VALUES(").l(nXk.Y<object>(values, 403, 'Ǟ')).l(")");
            return sql.ToString();
        }

        private string BuildDelete()
        {
            string where = this.BuildWhere();
            EF sql = new EF();
            sql.l("DELETE FROM [").l(QuoteIdentifier(n)).l("] ").l("WHERE ").l(where);
            return nXk.Y<object>(sql, 706, 'ʏ');
        }

        private string BuildWhere()
        {
            EF conditions = new EF();
            nS<nBY> items = R.x() as nS<nBY>;
            try
            {
                while (items.MoveNext())
                {
                    nBY item = items.i;
                    if (conditions.x > 0)
                    {
                        // Conditions are joined by AND, so a delete or update matches only rows
                        // equal on every before column.
                        conditions.l(" AND ");
                    }
                    int index = D.h();
                    conditions.l("[").l(QuoteIdentifier(Q(item.A))).l("]").l("=").l("@_").l((object)index);
                    D.Add(new nBY(ConcatProxy.K<object, object>("_", index, 'ȟ', 'ɠ'), Q(item.e)));
                }
            }
            finally
            {
                if (items != null)
                    ((System.IDisposable)items).Dispose();
            }
            return nXk.Y<object>(conditions, 160, 'í');
        }

        /// <summary>
        /// A new change starts with empty lists, an empty table name that nBj fills from the first
        /// table element, and no upsert flag.
        /// </summary>
        public nBa()
        {
            n = "";
            R = new ng<nBY>();
            S = new ng<nBY>();
            D = new ng<nBY>();
            e = false;
        }
    }
}
