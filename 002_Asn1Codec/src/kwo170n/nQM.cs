/*
 * Runs a query against a named source and reads its items, capping how many reads run at once per
 * user connection and per query. Two static maps shared by every instance hold the caps: an nQC
 * slot table for each user connection, and a Semaphore for each user connection and query id pair.
 * WA takes a slot and a semaphore count before opening the source. Wl reads all items and gives
 * both back in its finally, so each WA must be followed by a Wl. r and Q discard this state for a
 * whole connection or for one query.
 */
using System;
using System.Collections;
using System.Threading;
using MelmeTro;
using MelmeTro.AppOps;

namespace kwo170n
{
    internal sealed class nQM : nQO
    {
        /// <summary>
        /// Keyed by the connection's _userconnection value. The table size comes from the
        /// MaxThreads of whichever connection first used that key.
        /// </summary>
        private static nn<string, nQC> iteratorSlots = new nn<string, nQC>();

        /// <summary>
        /// Keyed as the user connection, a colon and the query id, for example conn1:q7. Each
        /// semaphore starts with MaxThreads counts.
        /// </summary>
        private static nn<string, Semaphore> semaphores = new nn<string, Semaphore>();

        /// <summary>
        /// Milliseconds to wait for a semaphore count, which is two minutes.
        /// </summary>
        private const int AcquireTimeout = 120000;

        private string queryId;

        private ndH.b pageState = new ndH.b();

        public nQM(MIRORELEngine context, nvL connection, nLX statement, FOg natProcs, ESa querydef, StatementParameterList pdef, int behavior, object object_, int resultTypes, nTF dataAccess, nk moreOptions, iu saveTo, nTv bufferManager) : base(context, connection, statement, natProcs, querydef, pdef, behavior, object_, resultTypes, dataAccess, moreOptions, bufferManager)
        {
            this.pageState.R = (saveTo as iu);
            if (querydef != null)
            {
                this.queryId = querydef.B();
                return;
            }
            // Queries without a definition share the empty id, so they all draw on one semaphore
            // per user connection.
            this.queryId = "";
        }

        public override void WA()
        {
            // The slot number is kept in pageState so that Wl releases the same slot.
            this.pageState.v = nQM.AcquireIterator(this.T, this.queryId, this.extraOptions);
            this.f();
            object query = (this.F == null) ? null : this.F.y();
            if (this.extraOptions == null)
            {
                this.extraOptions = new nk();
            }
            this.x(this.F, this.E, query as EFX, this.S, this.extraOptions, this.B, null);
            if (this.a != null)
            {
                base.t = this.OpenSource(this.a, this.extraOptions, this.pageState.R);
            }
            else
            {
                string fileName = (string)this.dkh;
                // A zero data-access value, or a name that StringTools.Kj accepts, opens the name
                // directly. Otherwise the name is tried as a stored query first and then as a
                // table.
                if (this.m == 0 || StringTools.Kj(fileName))
                {
                    base.t = this.OpenSource(fileName, this.extraOptions, this.pageState.R);
                }
                else
                {
                    object value = this.T.u(this.T.mR(), false);
                    object value2 = StringTools.C(this.K.GetContext(), fileName);
                    object obj = StringTools.FQ(this.K.GetContext(), fileName);
                    object text = StringTools.T(value as string, value2 as string);
                    if (StringTools.Kj(text as string))
                    {
                        base.t = this.OpenStoredQuery(text as string, this.extraOptions);
                    }
                    else
                    {
                        // The collection is looked up in the natProcs table by container name. If
                        // StringTools.jd holds for it, the name is logged as invalid and WA
                        // returns with no source, so Wl returns an empty list and still releases
                        // the iterator.
                        object value3 = this.e.T(value2 as string);
                        if (StringTools.jd(value3 as string))
                        {
                            string name = obj as string;
                            string mF = this.T.mF();
                            if (mF != null && aR.h<string>(mF, 'ĥ', 'ŀ') > 0)
                            {
                                name = (( mF as System.String) + "." + ( name));
                            }
                            this.T.et(ProviderLogMessages.E("Invalid object name '{0}'.", new object[]
                            {
                                name
                            }), 2);
                            return;
                        }
                        base.t = this.OpenTable(value3 as string, value2 as string, value as string, this.extraOptions, this.pageState.R);
                    }
                }
            }
            // Only an opened source is set up for reading. The O step runs only when the caller's
            // save target is a Zj.
            if (base.t != null)
            {
                base.t.v(1);
                base.t.L(-1);
                if (this.pageState.R is Zj)
                {
                    base.t.O((Zj)this.pageState.R);
                }
            }
        }

        public override ng<IScriptItem> Wl()
        {
            ng<IScriptItem> vu2;
            try
            {
                ng<IScriptItem> y = new ng<IScriptItem>();
                if (base.t != null)
                {
                    // Reads until B reports true or S(-1) fails, so one call drains the whole
                    // source.
                    while (!base.t.B() && base.t.S(-1))
                    {
                        y.Add(base.t.E());
                    }
                    vu2 = (y as ng<IScriptItem>);
                }
                else
                {
                    vu2 = (y as ng<IScriptItem>);
                }
            }
            finally
            {
                // This runs even when reading throws, so the slot and count taken in WA go back in
                // every case.
                nQM.ReleaseIterator(this.T, this.queryId, this.pageState.v);
            }
            return vu2;
        }

        private nnY OpenStoredQuery(string name, nk request)
        {
            // Sets the same two flags on the context's nnH as OpenTable does. Unlike the other
            // opens, the stored query gets no external result target.
            object context = this.K.GetContext();
            object n = (context as Zv).O();
            vM n2 = new nkB(name);
            (n as nnH).be().h = true;
            (n as nnH).be().cnu = this.T.mV();
            (n2 as nkB).a();
            return (nnY)nnY.j(context as Zv, (nkB)n2, null, request, null, true);
        }

        private nnY OpenSource(object name, nk request, iu externalResult)
        {
            object context = this.K.GetContext();
            return (nnY)nnY.j(context as Zv, name, null, request, externalResult, true);
        }

        /// <summary>
        /// Builds an unnamed nkB and points it at the table, container and collection. WA passes
        /// the connection's u value as the table name.
        /// </summary>
        private nnY OpenTable(string collection, string container, string tableName, nk request, iu externalResult)
        {
            object context = this.K.GetContext();
            object n = (context as Zv).O();
            nkB v = new nkB((string)null);
            (n as nnH).be().h = true;
            (n as nnH).be().cnu = this.T.mV();
            v.j(tableName, container, collection, null, null);
            return (nnY)nnY.j(context as Zv, v, null, request, externalResult, true);
        }

        private static int GetMaxThreads(IConnectionInfo connection)
        {
            int result = 5;
            object connectionProperty = connection.GetConnectionProperty("MaxThreads");
            try
            {
                // When FK gives no usable number it falls back to 5. A ua thrown during the
                // conversion also gives 5.
                result = StringTools.FK((string)connectionProperty, 5);
            }
            catch (ua)
            {
                result = 5;
            }
            return result;
        }

        private static int AcquireIterator(IConnectionInfo connection, string queryid, nk request)
        {
            int result = 0;
            Semaphore semaphore = null;
            nQC slots = null;
            string value = connection.GetConnectionProperty("_userconnection") as string;
            if (StringTools.jd(value))
            {
                // The user connection value is part of both maps' keys, so without it no slot can
                // be tracked.
                throw new ua("mirorel:pageresult:acquire page", "Unknown connection.  Shouldn't happen!");
            }
            lock (nQM.semaphores)
            {
                // The semaphore is looked up or created under the map's lock, so concurrent
                // callers for the same key share one instance.
                if (OrdinalKeyList.b<object, Hashtable>(nQM.semaphores, value + ":" + queryid, 554, 'Ȯ'))
                {
                    semaphore = nQM.semaphores.e(value + ":" + queryid);
                }
                else
                {
                    int num = nQM.GetMaxThreads(connection);
                    semaphore = new Semaphore(num, num);
                    nQM.semaphores.t(value + ":" + queryid, semaphore);
                }
            }
            lock (nQM.iteratorSlots)
            {
                if (OrdinalKeyList.b<object, Hashtable>(nQM.iteratorSlots, value, 731, '˟'))
                {
                    slots = nQM.iteratorSlots.e(value);
                }
                else
                {
                    int num2 = nQM.GetMaxThreads(connection);
                    slots = new nQC(num2);
                    nQM.iteratorSlots.t(value, slots);
                }
                // The slot is taken before waiting on the semaphore. Its number is written into
                // the request under iterator@key as a string.
                result = slots.a();
                request.R("iterator@key", ConcatProxy.K<object, object>(result, "", 'º', 'Å'));
            }
            try
            {
                // The slot is already taken at this point. If the wait times out or fails, this
                // method gives the slot back before throwing.
                if (!semaphore.WaitOne(AcquireTimeout))
                {
                    // This ua is caught by the block below, so callers see the acquire-failed
                    // message for timeouts too.
                    throw new ua("mirorel:iterator", "Timeout.");
                }
            }
            catch (Exception)
            {
                slots.T(result);
                throw new ua("mirorel:iterator", "semaphore acquire failed.");
            }
            int result2 = result;
            return result2;
        }

        private static void ReleaseIterator(IConnectionInfo connection, string queryid, int iteratorId)
        {
            WaitHandle waitHandle = null;
            string value = connection.GetConnectionProperty("_userconnection") as string;
            // The slot is freed before the count is released. A key that is no longer in a map, as
            // after r or Q, is skipped.
            if (OrdinalKeyList.b<object, Hashtable>(nQM.semaphores, value + ":" + queryid, 737, '˥'))
            {
                waitHandle = nQM.semaphores.e(value + ":" + queryid);
            }
            if (OrdinalKeyList.b<object, Hashtable>(nQM.iteratorSlots, value, 776, '̌'))
            {
                nQC slots = nQM.iteratorSlots.e(value);
                slots.T(iteratorId);
            }
            if (waitHandle as Semaphore != null)
            {
                (waitHandle as Semaphore).Release(1);
            }
        }

        public static void r(IConnectionInfo connection)
        {
            string value = connection.GetConnectionProperty("_userconnection") as string;
            lock (nQM.semaphores)
            {
                // Removes every semaphore whose key Fwa.K matches against the user connection plus
                // a colon, then clears that connection's slot table.
                a enumerator = (a)nQM.semaphores.c();
                while (enumerator.l())
                {
                    string key = (string)enumerator.A();
                    if (Fwa.K<string, string>(key, value + ":", 'ȉ', 586))
                    {
                        nQM.semaphores.K(key);
                    }
                }
            }
            lock (nQM.iteratorSlots)
            {
                if (OrdinalKeyList.b<object, Hashtable>(nQM.iteratorSlots, value, 2, '\u0006'))
                {
                    nQC slots = nQM.iteratorSlots.e(value);
                    slots.B();
                }
            }
        }

        public static void Q(IConnectionInfo connection, string queryid)
        {
            string value = connection.GetConnectionProperty("_userconnection") as string;
            lock (nQM.semaphores)
            {
                // Drops only this query's semaphore but clears every slot of the connection,
                // because all of that connection's queries share one slot table.
                if (OrdinalKeyList.b<object, Hashtable>(nQM.semaphores, value + ":" + queryid, 405, 'Ƒ'))
                {
                    nQM.semaphores.K(value + ":" + queryid);
                }
            }
            lock (nQM.iteratorSlots)
            {
                if (OrdinalKeyList.b<object, Hashtable>(nQM.iteratorSlots, value, 481, 'ǥ'))
                {
                    nQC slots = nQM.iteratorSlots.e(value);
                    slots.B();
                }
            }
        }
    }
}
