/*
 * Groups parsed row changes into batches and builds one statement per batch. w walks a sync
 * block's changes in order and starts a new batch whenever CanMerge rejects the next change, so
 * only consecutive changes of the same operation and table end up together. Append records the
 * operation and table, gathers before-column names into t and after-column names into q, and keeps
 * each change's temp-table insert in dkp. i then builds a statement that applies the rows staged
 * in the table's #Temp companion to the table itself.
 */
using kwo170n;
using System;
using System.Data.Common;

namespace WelviVel
{
    internal partial class nBQ
    {
        public string S;
        /// <summary>
        /// Holds one of the four operation codes declared below, or 0 while the batch is empty.
        /// </summary>
        private JsonWriterState.q operation = new JsonWriterState.q();
        public string i()
        {
            EF sql = new EF();
            // Delete batches have no after columns, so they fall back to the before-column names
            // in t.
            ng<string> columns = q.h() == 0 ? t : q;
            EF columnList = new EF();
            string result;
            nS<string> items = columns.x() as nS<string>;
            try
            {
                while (items.MoveNext())
                {
                    string column = items.i;
                    if (columnList.x > 0)
                    {
                        columnList.l(",");
                    }
                    // Each name goes through nBa.Q and has ] doubled before it is bracketed, so
                    // columns a and b give [a],[b].
                    columnList.l("[").l(QuoteIdentifier(nBa.Q(column))).l("]");
                }
            }
            finally
            {
                if (items != null)
                    ((System.IDisposable)items).Dispose();
            }
            // The statement form follows the batch's operation code; code 2 and any other value
            // fall through to the UPDATE form.
            if (operation.A == DeleteOperation)
            {
                sql.l("DELETE FROM [").l(QuoteIdentifier(S)).l("] WHERE EXISTS (SELECT ");
                sql.l(nXk.Y<object>(columnList, 718, 'ʃ')).l(" FROM [").l(QuoteIdentifier(S)).l("#Temp])");
                result = nXk.Y<object>(sql, 913, 'Ϝ');
            }
            else if (operation.A == InsertOperation || operation.A == UpsertOperation)
            {
                sql.l(operation.A == UpsertOperation ? "UPSERT" : "INSERT").l(" INTO [").l(QuoteIdentifier(S)).l("] (").l(nXk.Y<object>(columnList, 229, '¨')).l(" ) SELECT ");
                sql.l(nXk.Y<object>(columnList, 127, '2')).l(" FROM [").l(QuoteIdentifier(S)).l("#Temp]");
                result = nXk.Y<object>(sql, 601, 'Ȕ');
            }
            else
            {
                sql.l("UPDATE ");
                sql.l("[").l(QuoteIdentifier(S)).l("] (").l(nXk.Y<object>(columnList, 1014, 'λ')).l(" ) SELECT ");
                sql.l(columnList.ToString()).l(" FROM [").l(QuoteIdentifier(S)).l("#Temp]");
                result = sql.ToString();
            }
            return result;
        }

        public static ng<nBQ> w(nBw sync)
        {
            ng<nBQ> batches = new ng<nBQ>();
            nBQ current = null;
            int index = 0;
            while (index < sync.K())
            {
                // A change that does not fit the current batch starts a new one, so interleaved
                // tables or operations give several batches, even for the same table.
                nBa change = sync.f(index);
                if (!(current != null && current.CanMerge(change)))
                {
                    current = new nBQ();
                    batches.Add(current);
                }
                current.Append(change);
                index++;
            }
            return batches;
        }

        private bool CanMerge(nBa c)
        {
            int w;
            // A change with neither before nor after columns is rejected before any batch is
            // touched.
            if (c.S.h() == 0 && c.R.h() == 0)
            {
                throw new Exception("Unable to execute the command. Either 'after' or 'before' element must be presented.");
            }
            w = this.GetOperation(c);
            // An empty batch accepts anything; otherwise the operation must match and the table
            // name must be equal as StringTools.Fb judges it.
            if (operation.A == 0 || operation.A == w)
            {
                if (operation.A != w || StringTools.Fb(S, c.n))
                {
                    return true;
                }
            }
            return false;
        }

        private void Append(nBa c)
        {
            int w;
            operation.A = this.GetOperation(c);
            S = c.n;
            w = 0;
            while (w < c.R.h())
            {
                string m = StringTools.Kb(c.R.Get(w).A);
                // Names are added only once, so repeated columns across merged changes appear once
                // in the column list.
                if (!(t.Contains(m)))
                {
                    t.Add(m);
                }
                w++;
            }
            w = 0;
            while (w < c.S.h())
            {
                string m = StringTools.Kb(c.S.Get(w).A);
                if (!(q.Contains(m)))
                {
                    q.Add(m);
                }
                w++;
            }
            // Passing true makes nBa.f build the temp-table insert, which adds its parameters to
            // the change's D list; y then records that list for the change.
            dkp.Add(c.f(true));
            y.Add(c.D);
        }

        /// <summary>
        /// Doubles every ] so that a name can sit inside brackets: a]b becomes a]]b, and null
        /// passes through.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return name == null ? name : name.Replace("]", "]]");
        }

        /// <summary>
        /// No after columns means delete; otherwise the upsert flag wins, then no before columns
        /// means insert, and both present means update.
        /// </summary>
        private int GetOperation(nBa c)
        {
            if (c.S.h() == 0)
            {
                return DeleteOperation;
            }
            else
            {
                if (c.e)
                {
                    return UpsertOperation;
                }
                else
                {
                    if (c.R.h() == 0)
                    {
                        return InsertOperation;
                    }
                    else
                    {
                        return UpdateOperation;
                    }
                }
            }
        }

        public nBQ()
        {
            S = "";
            dkp = new ng<string>();
            y = new ng<ng<nBY>>();
            t = new ng<string>();
            q = new ng<string>();
            // 0 marks an empty batch, which CanMerge accepts for any valid change.
            operation.A = 0;
        }

        private static int InsertOperation = 1;
        private static int UpdateOperation = 2;
        private static int UpsertOperation = 3;
        private static int DeleteOperation = 4;
    }
}
