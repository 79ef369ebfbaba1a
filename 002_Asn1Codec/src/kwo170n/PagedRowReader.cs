/*
 * Holds the paging logic that the sequential and parallel readers share. A subclass's Wd fetches
 * the raw rows for the current page, and Wp caches them in djf until WW sets djf to null for the
 * next page. On the first page only, Wp moves rows flagged "@isschema" into djg, may build Columns
 * from the connection's C() entries and the row keys, and trims the page according to
 * ColumnFlagBits on Behavior. RunQuery and ReadRows raise a reader's first reported error as an
 * exception. CopyProperties gives each page request its own property set to carry the NextPageKey
 * token.
 */
using System;
using System.Collections;
using System.Threading;

namespace kwo170n
{
    internal abstract partial class PagedRowReader : njB
    {
        /// <summary>
        /// Property key that carries the continuation token into a page request; BuildColumns never
        /// turns it into a column.
        /// </summary>
        public const string NextPageKey = "rows@next";
        protected internal nTv Provider;
        protected internal nLX LogContext;
        protected internal nvL Connection;
        protected internal ESa Statement;
        protected internal StatementParameterList Context;
        protected internal int Behavior;
        protected internal object State;
        protected internal int Flags;
        protected internal nTF Settings;
        protected internal nk Properties;
        protected internal int StatementKind;
        /// <summary>
        /// Sum of rows from the pages before the final one, added up by the subclasses' logging so
        /// the final message can report the whole result.
        /// </summary>
        protected internal int TotalRowCount;
        protected internal long StartTicks;
        /// <summary>
        /// Set after the first page passes through Wp, so schema splitting, column building and
        /// trimming happen only once.
        /// </summary>
        protected internal bool SchemaLoaded;
        protected internal npw Columns;
        /// <summary>
        /// SyncRoot, Workers, PageIndex and WorkerSemaphore are set up only by
        /// ParallelPagedRowReader; the sequential reader leaves them unset.
        /// </summary>
        internal object SyncRoot;
        internal ParallelPagedRowReader.PageWorker[] Workers;
        internal int PageIndex;
        internal Semaphore WorkerSemaphore;

        public abstract bool WW();

        protected internal PagedRowReader(nTv provider, nvL connection, nLX logContext, ESa statement, StatementParameterList context, int behavior, object state, int flags, nTF settings, nk properties)
        {
            this.Provider = provider;
            this.Connection = connection;
            this.LogContext = logContext;
            this.Statement = statement;
            this.Context = context;
            this.Behavior = behavior;
            this.State = state;
            this.Flags = flags;
            this.Settings = settings;
            this.Properties = properties;
            this.SchemaLoaded = false;
            // Cached once here; Wp compares it with 1 when deciding whether to skip column
            // building.
            this.StatementKind = statement.P();
        }

        public ng<IScriptItem> Wn()
        {
            return this.djg;
        }

        public npw Wo()
        {
            return this.Columns;
        }

        public ng<IScriptItem> Wp()
        {
            // djf stays as the current page until a subclass's WW sets it to null, so repeated
            // calls return the same list without running a new query.
            if (this.djf == null)
            {
                ng<IScriptItem> rows = this.Wd();
                if (!this.SchemaLoaded)
                {
                    // Column building is skipped only when StatementKind is 1 and StringTools.FV
                    // on the connection's Uy setting holds. Otherwise columns are built if the
                    // statement's y() has FY() or FN(), or has no Q().
                    bool skipSchema = this.StatementKind == 1 && StringTools.FV(this.Connection.GetConnectionProperty(ConnectionSettingNames.Uy), false);
                    bool buildColumns = !skipSchema && (this.Statement.y().FY() != null || this.Statement.y().FN() != null || this.Statement.y().Q() == null);
                    // A leading "@isschema" row means the page itself carries schema rows, so
                    // these are split off instead of building columns.
                    if (this.HasSchemaRows(rows))
                    {
                        bool leadingSchema = true;
                        this.djg = new ng<IScriptItem>();
                        ng<IScriptItem> dataRows = new ng<IScriptItem>();
                        // Only the run of flagged rows at the start goes to djg. Once an unflagged
                        // row follows a collected schema row (djg.h() above zero), later flagged
                        // rows stay with the data. For rows S, S, D, S this gives djg = S, S and
                        // data = D, S.
                        for (int index = 0; index < rows.h(); index++)
                        {
                            IScriptItem row = rows.Get(index);
                            if (leadingSchema && row.YY("@isschema") != null)
                            {
                                this.djg.Add(row);
                            }
                            else
                            {
                                if (this.djg.h() > 0)
                                {
                                    leadingSchema = false;
                                }
                                dataRows.Add(row);
                            }
                        }
                        // The same three-way trim appears in each branch. With ColumnFlagBits.K
                        // the page becomes an empty list. With ColumnFlagBits.u only the first row
                        // is kept, and djf stays null when rows is null or its h() is not above
                        // zero. Otherwise every row is passed on.
                        if (ColumnFlagBits.K(this.Behavior))
                        {
                            this.djf = new ng<IScriptItem>();
                        }
                        else if (ColumnFlagBits.u(this.Behavior))
                        {
                            if (dataRows != null && dataRows.h() > 0)
                            {
                                ng<IScriptItem> single = new ng<IScriptItem>();
                                single.Add(dataRows.Get(0));
                                this.djf = single;
                            }
                        }
                        else
                        {
                            this.djf = dataRows;
                        }
                    }
                    else if (buildColumns)
                    {
                        StatementTable table = null;
                        // Without Q(), the table name is the third element of what Edd.P returns
                        // for the statement's C(); fewer than three elements leaves table unset.
                        if (this.Statement.y().Q() == null)
                        {
                            string[] parts = Edd.P(new EgS(this.Statement.y().C())) as string[];
                            if (parts.Length >= 3)
                            {
                                table = new StatementTable(parts[2]);
                            }
                        }
                        else
                        {
                            table = this.Statement.y().Q().nk();
                        }
                        if (table == null)
                        {
                            // A placeholder table still gives BuildColumns a name when none could
                            // be found.
                            table = new StatementTable("DUMMY");
                        }
                        // The table's y(), v() and f() are passed as catalog, schema and table, in
                        // that order.
                        this.Columns = this.BuildColumns(table.y(), table.v(), table.f(), rows);
                        if (ColumnFlagBits.K(this.Behavior))
                        {
                            this.djf = new ng<IScriptItem>();
                        }
                        else if (ColumnFlagBits.u(this.Behavior))
                        {
                            if (rows != null && rows.h() > 0)
                            {
                                ng<IScriptItem> single = new ng<IScriptItem>();
                                single.Add(rows.Get(0));
                                this.djf = single;
                            }
                        }
                        else
                        {
                            this.djf = rows;
                        }
                    }
                    else
                    {
                        if (ColumnFlagBits.K(this.Behavior))
                        {
                            this.djf = new ng<IScriptItem>();
                        }
                        else if (ColumnFlagBits.u(this.Behavior))
                        {
                            if (rows != null && rows.h() > 0)
                            {
                                ng<IScriptItem> single = new ng<IScriptItem>();
                                single.Add(rows.Get(0));
                                this.djf = single;
                            }
                        }
                        else
                        {
                            this.djf = rows;
                        }
                    }
                    // Later pages skip all of the above and are passed through untrimmed.
                    this.SchemaLoaded = true;
                }
                else
                {
                    this.djf = rows;
                }
            }
            return this.djf;
        }

        protected internal static void RunQuery(nQO query)
        {
            // The reader is built from the query's L() and the query itself. After WA runs, only
            // the first entry of N() is thrown and any later ones are not raised.
            nQB reader = new nQB(query.L(), query);
            reader.WA();
            ng<EHM> errors = reader.N();
            if (errors.h() > 0)
            {
                throw errors.Get(0);
            }
        }

        protected internal ng<IScriptItem> ReadRows(nQB reader)
        {
            // Rows are taken before the error check, but an error still discards them by throwing
            // the first entry of N().
            ng<IScriptItem> rows = reader.Wl();
            ng<EHM> errors = reader.N();
            if (errors.h() > 0)
            {
                throw errors.Get(0);
            }
            return rows;
        }

        protected internal static nk CopyProperties(nk source)
        {
            // A null source still yields a new, empty set, so callers can add NextPageKey without
            // a null check.
            if (source == null)
            {
                return new nk();
            }
            // Each request gets its own copy, so setting the page token never writes into the
            // shared Properties.
            nk copy = new nk();
            a keys = source.k() as a;
            while (keys.l())
            {
                var key = keys.A();
                copy.R(key, source.K(key));
            }
            return copy;
        }

        public virtual void WU()
        {
            // Clears the cached page in place; djf itself stays non-null, so the next Wp call
            // returns the same, now emptied, list.
            if (this.djf != null)
            {
                this.djf.Clear();
            }
        }

        protected internal bool HasSchemaRows(ng<IScriptItem> rows)
        {
            if (rows != null && rows.h() > 0)
            {
                IScriptItem first = rows.Get(0);
                // A ua thrown while reading the flag from the first row counts as no schema rows
                // rather than failing the page.
                try
                {
                    if (first.YY("@isschema") != null)
                    {
                        return true;
                    }
                }
                catch (ua)
                {
                }
            }
            return false;
        }

        private npw BuildColumns(string catalog, string schema, string table, ng<IScriptItem> rows)
        {
            // Columns the connection already knows for this table come first. Only entries whose
            // bC value is 4 are used, and their names are recorded so that row keys cannot repeat
            // them.
            nBS known = (nBS)(object)this.Connection.C(catalog, schema, table);
            ng<ColumnDescription> columns = new ng<ColumnDescription>();
            ng<string> names = new ng<string>();
            if (known.y() > 0)
            {
                for (int index = 0; index < known.y(); index++)
                {
                    if (known.bC(index) == 4)
                    {
                        string name = (string)known.P(index);
                        columns.Add(nwZ.A(known.S(index), known.N(index), known.K(index), name, ConcatProxy.K<object, object>(known.bm(index), "", 'N', '1'), known.bS(index), nwZ.T(known.r(index)), false, true, null, "", "", "", false, null, false));
                        names.Add(name);
                    }
                }
            }
            // Missing catalog and schema fall back to the connection's own names. These apply only
            // to columns derived from rows, since known columns carry their own values.
            if (catalog == null)
            {
                catalog = this.Connection.GetCatalogName();
            }
            if (schema == null)
            {
                schema = this.Connection.GetSchemaName();
            }
            // ordinal counts only row-derived columns and starts at 0 even when known columns were
            // added.
            int ordinal = 0;
            Hashtable map = null;
            // When the first row is an nnQ whose Yk() holds, its Yt() map alone decides the
            // columns, in sorted key order, and no other row is inspected.
            if (rows != null && rows.h() > 0 && ((nnQ)(object)rows.Get(0)).Yk())
            {
                map = ((nnQ)(object)rows.Get(0)).Yt() as Hashtable;
            }
            if (map != null)
            {
                OrdinalKeyList keys = new OrdinalKeyList(map);
                keys.Sort();
                // Each key becomes a "2000" "string" column unless it is NextPageKey or is already
                // present.
                for (int index = 0; index < keys.Count(); index++)
                {
                    string name = keys.GetAt(index);
                    if (!StringTools.Fb(name, NextPageKey) && !this.ContainsName(names, name))
                    {
                        columns.Add(nwZ.A(catalog, schema, table, name, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                        names.Add(name);
                    }
                }
            }
            else if (rows != null)
            {
                // Otherwise every row is scanned, so a key that appears only in a later row still
                // gets a column.
                nS<IScriptItem> enumerator = rows.x();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        IScriptItem row = enumerator.i;
                        string[] rowNames = (string[])row.YY();
                        for (int position = 0; position < rowNames.Length; position++)
                        {
                            string name = rowNames[position];
                            int count = row.Yk(name);
                            // With Connection.H() the count is reduced to 0 or 1, so repeated
                            // values never produce numbered columns.
                            if (this.Connection.H())
                            {
                                count = (count > 0) ? 1 : 0;
                            }
                            // A key repeated within a row gets one column built from the key and
                            // "#". It also gets one column per occurrence, built from the key, "#"
                            // and the 1-based position; a count of 3 gives positions 1, 2 and 3.
                            if (count > 1)
                            {
                                string arrayName = TwoPartConcatProxy.B<string, string>(name, "#", '\u0086', 150);
                                if (!this.ContainsName(names, arrayName))
                                {
                                    columns.Add(nwZ.A(catalog, schema, table, arrayName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                    names.Add(arrayName);
                                }
                            }
                            for (int item = 0; item < count; item++)
                            {
                                string columnName;
                                if (count > 1)
                                {
                                    columnName = RvB.J<string, string, string>(name, "#", StringTools.KZ(item + 1), '\u0127', 273);
                                }
                                else
                                {
                                    columnName = name;
                                }
                                // A name that matches NextPageKey under Fb is never a column,
                                // which keeps the page token out of the result columns.
                                if (StringTools.Fb(columnName, NextPageKey))
                                {
                                    continue;
                                }
                                if (!this.ContainsName(names, columnName))
                                {
                                    columns.Add(nwZ.A(catalog, schema, table, columnName, "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                                    names.Add(columnName);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }
            }
            return new npw(columns.p(typeof(ColumnDescription)));
        }

        private bool ContainsName(ng<string> names, string name)
        {
            // A linear scan that matches with StringTools.Fb over every name added so far, so each
            // check grows with the number of columns already built.
            nS<string> enumerator = names.x();
            try
            {
                while (enumerator.MoveNext())
                {
                    if (StringTools.Fb(enumerator.i, name))
                    {
                        return true;
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }
            return false;
        }
    }
}
