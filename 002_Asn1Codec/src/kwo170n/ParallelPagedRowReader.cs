/*
 * Fetches pages ahead of the caller, using a fixed pool of PageWorker objects and a separate
 * thread that runs PrefetchLoop. Each worker is passed to Provider.y when its query is built, and
 * its lq method sends any link to OnNextPage. OnNextPage queues the NextPageKey token and signals
 * pageSignal, and PrefetchLoop then calls StartNextPage to start the following page on the next
 * worker in turn. On the caller's side, WW takes a token from the queue and advances PageIndex. Wd
 * waits until the worker that PageIndex selects has its query started, then reads its rows.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace kwo170n
{
    internal sealed class ParallelPagedRowReader : PagedRowReader
    {
        /// <summary>
        /// Worker states: Idle until a query is first built for it, Running while its query is
        /// open, and Completed once its rows have been read.
        /// </summary>
        public const int Idle = 0;
        public const int Running = 1;
        public const int Completed = 2;
        /// <summary>
        /// Set by WU or by an error in PrefetchLoop; the Wd wait, PrefetchLoop and OnNextPage all
        /// check it to stop.
        /// </summary>
        private bool stopped;
        /// <summary>
        /// Number of the last page whose query StartNextPage has started; Wd compares it with
        /// PageIndex.
        /// </summary>
        private int startedPage;
        private Queue<string> pendingPages;
        private Thread prefetchThread;
        private Semaphore pageSignal;
        /// <summary>
        /// counters.A counts the pages started by the prefetch thread and picks their worker;
        /// counters.l is the pool size.
        /// </summary>
        private gp.f counters;

        public ParallelPagedRowReader(nTv provider, nvL connection, nLX logContext, ESa statement, StatementParameterList context, int behavior, object state, int flags, nTF settings, nk properties)
            : base(provider, connection, logContext, statement, context, behavior, state, flags, settings, properties)
        {
            this.SyncRoot = new object();
            this.WorkerSemaphore = null;
            this.prefetchThread = null;
            this.pageSignal = null;
            this.counters.A = 0;
            this.PageIndex = 0;
            // The pool size comes from connection.N with "MaxThreads" and 5. Page k goes to worker
            // k % counters.l, so with 5 workers page 6 reuses worker 1.
            this.counters.l = connection.N("MaxThreads", 5);
            this.Workers = new PageWorker[this.counters.l];
            this.pendingPages = new Queue<string>();
            // WorkerSemaphore starts with one free slot per worker.
            this.WorkerSemaphore = new Semaphore(this.counters.l, this.counters.l);
            for (int index = 0; index < this.counters.l; index++)
            {
                this.Workers[index] = new PageWorker(this);
                this.Workers[index].Index = index;
            }
            // pageSignal starts with no count and holds at most counters.l, one for each queued
            // token still waiting for StartNextPage.
            this.pageSignal = new Semaphore(0, this.counters.l);
            if (this.prefetchThread == null)
            {
                this.prefetchThread = new Thread(new ThreadStart(this.PrefetchLoop));
                Sk.T<Thread>(this.prefetchThread, true, 162, '\u00C2');
                nka.d<Thread>(this.prefetchThread, 286, '\u015F');
            }
        }

        protected internal override ng<IScriptItem> Wd()
        {
            ng<IScriptItem> rows;
            // Page k uses worker k % Workers.Length, the same slot that StartNextPage chose from
            // counters.A.
            PageWorker worker = this.Workers[this.PageIndex % this.Workers.Length];
            // The wait loop after this call has a 200 ms timeout, so it ends once stopped is set
            // even if no PulseAll arrives.
            Yd.w<object>(worker, 882, 837);
            try
            {
                // A later page waits until prefetch has started its query.
                while (this.PageIndex > 0 && this.startedPage < this.PageIndex && !this.stopped)
                    Monitor.Wait(worker, 200);
                // Idle means no query has been started for this worker yet, as for the first page,
                // so the query is built here without a token.
                if (worker.Status == Idle)
                {
                    // This WorkerSemaphore call pairs with the FdZ.j call with 1 in the finally
                    // below, as does the matching call in StartNextPage.
                    Eu.rv.v<WaitHandle>(this.WorkerSemaphore, 913, 942);
                    worker.NextPage = null;
                    worker.StartTicks = kwo170n.E.T();
                    nQO query = this.Provider.y(this.Statement, this.Context, this.Flags, this.Behavior, this.State, this.Properties, this.Settings, worker) as nQO;
                    worker.Reader = new nQB(this.Connection, query);
                    worker.Reader.m();
                    worker.Query = query;
                    worker.Status = Running;
                }
                else if (worker.Status == Completed)
                {
                    // A Completed worker's rows were already handed out, so the caller gets null
                    // instead of the same page twice.
                    return null;
                }
                try
                {
                    worker.h = this.ReadRows(worker.Reader);
                    worker.Status = Completed;
                    rows = worker.h;
                }
                finally
                {
                    // Runs even when ReadRows throws, so a failed page still balances the
                    // WorkerSemaphore call made when its query started.
                    FdZ.j<Semaphore>(this.WorkerSemaphore, 1, 338, 276);
                }
                this.LogPage(worker);
                // The rows are dropped from the worker once logged; the returned list is what the
                // base Wp keeps in djf.
                worker.h = null;
            }
            finally
            {
                MonitorExitProxy.e<object>(worker, 436, '\u01C0');
            }
            return rows;
        }

        public override bool WW()
        {
            object sync = this.SyncRoot;
            Yd.w<object>(sync, 210, 229);
            try
            {
                // Tokens arrive from OnNextPage as pages report them. An empty queue, or a token
                // for which StringTools.jd holds, ends paging.
                if (this.pendingPages.Count == 0 || StringTools.jd(this.pendingPages.Dequeue()))
                {
                    return false;
                }
                this.PageIndex++;
                // Clearing djf makes the base Wp call Wd again for the new PageIndex.
                this.djf = null;
                return true;
            }
            finally
            {
                MonitorExitProxy.e<object>(sync, 25, 'm');
            }
        }

        public override void WU()
        {
            base.WU();
            // Setting stopped lets PrefetchLoop exit at its next timed-out wait and makes
            // OnNextPage ignore further tokens.
            this.stopped = true;
            for (int index = 0; index < this.Workers.Length; index++)
            {
                if (this.Workers[index].Status == Running)
                {
                    this.Workers[index].Query.Wl();
                }
            }
            nQM.Q(this.Connection, this.Statement.B());
        }

        private void OnNextPage(PageWorker worker, IFeedElement link)
        {
            string nextPage = link.xk(NextPageKey, false) as string;
            // No token is queued when StringTools.jd holds for it, when the reader is stopping,
            // when it matches the token this worker already queued, or when ColumnFlagBits.K or u
            // is set. In those last modes Wp keeps at most one row from the first page.
            if (StringTools.jd(nextPage) || this.stopped)
            {
                return;
            }
            if (worker.NextPage != null && StringEqualsProxy.Q<string, string>(worker.NextPage, nextPage, 241, 203))
            {
                return;
            }
            if (ColumnFlagBits.K(this.Behavior) || ColumnFlagBits.u(this.Behavior))
            {
                return;
            }
            // Kept on the worker because StartNextPage reads it back as the token for the
            // following page.
            worker.NextPage = nextPage;
            lock (this.SyncRoot)
            {
                this.pendingPages.Enqueue(nextPage);
            }
            // Each queued token adds one count to pageSignal, which wakes PrefetchLoop once per
            // page.
            FdZ.j<Semaphore>(this.pageSignal, 1, 872, 814);
        }

        private void StartNextPage(PageWorker finished)
        {
            try
            {
                PageWorker[] workers = this.Workers;
                Yd.w<object>(workers, 812, 795);
                try
                {
                    // finished was chosen from counters.A before this increment. With 5 workers
                    // and counters.A at 0, the token from worker 0 starts page 1 on worker 1.
                    this.counters.A++;
                    PageWorker next = this.Workers[this.counters.A % this.Workers.Length];
                    Eu.rv.v<WaitHandle>(this.WorkerSemaphore, 883, 844);
                    Yd.w<object>(next, 330, 381);
                    try
                    {
                        this.StartTicks = kwo170n.E.T();
                        // The token goes into a copy, so the shared Properties stays without one.
                        nk properties = CopyProperties(this.Properties);
                        properties.R(NextPageKey, finished.NextPage);
                        next.NextPage = null;
                        next.StartTicks = kwo170n.E.T();
                        nQO query = this.Provider.y(this.Statement, this.Context, this.Flags, this.Behavior, this.State, properties, this.Settings, next) as nQO;
                        next.Reader = new nQB(this.Connection, query);
                        next.Reader.m();
                        next.Query = query;
                        next.Status = Running;
                        // Together, startedPage and PulseAll release a Wd call that is waiting on
                        // this worker for this page.
                        this.startedPage = this.counters.A;
                        Monitor.PulseAll(next);
                    }
                    finally
                    {
                        MonitorExitProxy.e<object>(next, 353, '\u0115');
                    }
                }
                finally
                {
                    MonitorExitProxy.e<object>(workers, 595, '\u0227');
                }
            }
            catch (Exception ex)
            {
                this.LogError(ex);
                // The error is logged and raised again; PrefetchLoop then sets stopped, which ends
                // prefetching.
                throw new ua("", vk.L(ex));
            }
        }

        private void LogError(Exception ex)
        {
            this.Connection.et(TwoPartConcatProxy.B<string, string>("Error: ", StringTools.FK(ex), '\u0264', 628), 0);
        }

        private void LogPage(PageWorker worker)
        {
            if (StringTools.jd(worker.NextPage) && this.LogContext != null)
            {
                LogPageResult(this.Connection, worker);
                // Only the final page, which has no token, logs the whole query, adding its own
                // rows to TotalRowCount. If h() gives 100, 100 and 40 for three pages, the query
                // message shows 240.
                LogQuery(this.Connection, this.Statement.y(), 0, worker, this.TotalRowCount);
            }
            else
            {
                this.TotalRowCount += worker.h.h();
                LogPageResult(this.Connection, worker);
            }
        }

        private static void LogPageResult(nvL connection, PageWorker worker)
        {
            EF message = new EF();
            message.l(ProviderLogMessages.E("Page successful: {0} results ({1} ms).", new object[] { worker.h.h(), worker.EndTicks - worker.StartTicks }));
            if (worker.NextPage != null)
            {
                message.l(" ").l(ProviderLogMessages.E("NextPage: [{0}].", new object[] { worker.NextPage }));
            }
            connection.et(nXk.Y<object>(message, 727, '\u029A'), 2);
        }

        private static void LogQuery(nvL connection, EFX query, int behavior, PageWorker worker, int previousRows)
        {
            EF message = new EF();
            message.l(ProviderLogMessages.E("Executed query: [{0}].", new object[] { query.C() }));
            if (ColumnFlagBits.K(behavior))
            {
                message.l(" ").l(ProviderLogMessages.E("Mode: [Schema Only].", new object[0]));
            }
            if (query.a() != null)
            {
                message.l(" ").l(ProviderLogMessages.E("Success: {0} results ({1} ms).", new object[] { previousRows + worker.h.h(), worker.EndTicks - worker.StartTicks }));
            }
            else
            {
                message.l(" ").l(ProviderLogMessages.E("Success: ({0} ms).", new object[] { worker.EndTicks - worker.StartTicks }));
            }
            connection.et(nXk.Y<object>(message, 165, '\u00E8'), 1);
        }

        private void PrefetchLoop()
        {
            while (true)
            {
                try
                {
                    // The 200 ms timeout lets the loop check stopped while no token is waiting;
                    // each signal starts one page.
                    bool signaled = RXQ.P<WaitHandle>(this.pageSignal, 200, '\u0325', '\u0354');
                    if (signaled)
                    {
                        this.StartNextPage(this.Workers[this.counters.A % this.Workers.Length]);
                    }
                    else if (this.stopped)
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An error sets stopped but does not return at once; the loop returns at its
                    // next timed-out wait.
                    this.stopped = true;
                    this.LogError(ex);
                }
            }
        }

        internal sealed class PageWorker : iu, Zj
        {
            private ParallelPagedRowReader owner;
            public int Status;
            /// <summary>
            /// Kept so that WU can call Wl on a query that is still running.
            /// </summary>
            public nQO Query;
            public nQB Reader;
            /// <summary>
            /// The last token this worker's page reported; it is used to drop repeated links and as
            /// the token for the following page.
            /// </summary>
            public string NextPage;
            public int Index;
            public long StartTicks;
            public long EndTicks;

            public PageWorker(ParallelPagedRowReader owner)
            {
                this.Status = 0;
                this.Query = null;
                this.Reader = null;
                this.h = new ng<IScriptItem>();
                this.NextPage = null;
                this.Index = 0;
                this.StartTicks = 0L;
                this.EndTicks = 0L;
                this.owner = owner;
            }

            public void lq(nnH source, IFeedElement link)
            {
                // The worker is handed to Provider.y when its query is built, and every link that
                // reaches lq goes on to OnNextPage.
                this.owner.OnNextPage(this, link);
            }

            public void Rt(int stage)
            {
                // Stage 3 sets the end time used in the page and query log messages.
                if (stage == 3)
                {
                    this.EndTicks = kwo170n.E.T();
                }
            }
        }
    }
}
