/*
 * Fetches the pages of one query in parallel over a ring of WorkerSlot objects. The consumer
 * starts page 0 itself. When a slot's response carries a next-page token, QueueNextPage records it
 * and signals a background dispatcher, which starts the following page in the next slot. FetchPage
 * reads slot pageIndex modulo the slot count once that page has started, and IsEmpty advances
 * pageIndex per queued token. A semaphore, taken when a request starts and released when FetchPage
 * collects it, caps outstanding requests at maxThreads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Security;

using EvdeFen.Sql;

namespace SqlFunctions {
      internal sealed class ThreadedPagedQuery : PagedQueryBase {
    private ThreadedPagedQuery.WorkerSlot [] workers = null;

    private bool stopped = false;

    // For the simple thread pool.
    private int pageIndex = 0;
    /// <summary>
    /// Number of pages handed to the dispatcher so far; page n runs in slot n modulo the slot
    /// count.
    /// </summary>
    private int nextWorker = 0;
    /// <summary>
    /// Highest page number the dispatcher has started; FetchPage waits on it.
    /// </summary>
    private int startedPage = 0;
    private int maxThreads = 0;
    /// <summary>
    /// Tokens queued by QueueNextPage and dequeued by IsEmpty, both under queueLock.
    /// </summary>
    private System.Collections.Generic.Queue<String> pendingTokens = null;
    private Object queueLock = new Object();

    // Limits the number of workers running at the same time.
    private System.Threading.Semaphore workerSemaphore = null;

    private System.Threading.Thread dispatcher = null;
    /// <summary>
    /// Counts tokens the dispatcher has yet to act on; it starts at 0 and holds at most maxThreads
    /// releases.
    /// </summary>
    private System.Threading.Semaphore dispatchSignal = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="ThreadedPagedQuery"/> class.
    /// </summary>
    /// <param name="factory">Data access used to create the requests.</param>
    /// <param name="connection">Connection.</param>
    /// <param name="options">Statement.</param>
    /// <param name="query">The SQL query.</param>
    /// <param name="parameters">Parameters.</param>
    /// <param name="mode">Mode flags.</param>
    /// <param name="context">Context.</param>
    /// <param name="timeout">Timeout.</param>
    /// <param name="listener">Execute mode.</param>
    /// <param name="arguments">Additional arguments.</param>
    public ThreadedPagedQuery(DataAccessBase factory, CacheDataConnection connection, StatementBase options, SQLQuery query, QueryParameterCollection parameters, int mode, object context, int timeout, ExecuteMode listener, ExtraInfoMap arguments) : base (factory, connection, options, query, parameters, mode, context, timeout, listener, arguments) {
        pageIndex = nextWorker = 0;

        // The MaxThreads connection property, default 5, sets both the slot count and the request
        // cap; it must be at least 1, since a semaphore rejects a zero maximum.
        maxThreads = connection.GetIntProperty("MaxThreads", 5);
        workers = new ThreadedPagedQuery.WorkerSlot [maxThreads];
        pendingTokens = new System.Collections.Generic.Queue<String>();
        workerSemaphore = new System.Threading.Semaphore(maxThreads, maxThreads);

        for (int index=0; index < maxThreads; index++) {
            this.workers[index] = new ThreadedPagedQuery.WorkerSlot(this);
            this.workers[index].WorkerIndex = index;
        }
        dispatchSignal = new System.Threading.Semaphore(0, maxThreads);

        if (dispatcher == null) {
            // The dispatcher is a background thread, so it does not keep the process alive; it
            // exits once stopped is set and no signal arrives within 200 ms.
            dispatcher = new System.Threading.Thread(new System.Threading.ThreadStart(DispatchLoop));
            dispatcher.IsBackground = true;
            dispatcher.Start();
        }

    }


        protected internal override ExpressionList<Binding> FetchPage() {
            
            ExpressionList<Binding> nx;
            
            // Example: with 5 slots, page 7 is read from slot 2.
            int slot = (pageIndex % this.workers.Length);
            

            WorkerSlot currThread = this.workers[slot];
            // Monitor.Wait releases this slot's lock while waiting, which lets StartNextWorker
            // lock the slot, start the request and PulseAll. The 200 ms timeout rechecks stopped.
            lock (currThread) {
                // Later pages wait until the dispatcher has started this slot's request.
                while (pageIndex > 0 && startedPage < pageIndex && !stopped)
                    System.Threading.Monitor.Wait(currThread, 200);
                // State 0 means no request was started in this slot, as for page 0, so one is
                // started here with the unmodified Arguments. State 2 means the rows were already
                // returned, so null is returned.
                if (currThread.State == 0)
                {
                    this.workerSemaphore.WaitOne();
                    currThread.NextToken = null;
                    currThread.StartTicks = SystemHelper.NowUnixMillis();

                    QueryRequestBase preparedQuery = this.Factory.CreateExtendedContext(this.Query, this.Parameters, this.Timeout, this.Mode, this.Context, this.Arguments, this.Listener, currThread);
                    
                    currThread.Reader = new Asn1Codec.RetryingOperation(Connection, preparedQuery);
                    currThread.Reader.ExecuteOnce();
                    
                    currThread.Command = preparedQuery;
                    currThread.State = 1;
                } else if (currThread.State == 2) {
                return null;
                }

                try {
                    // Blocks reading this slot's response; the permit taken when the request
                    // started is released even if an error is thrown.
                    currThread.Rows = this.CollectRows(currThread.Reader);
                    currThread.State = 2;
                    nx = currThread.Rows;
                }
                finally {
                    this.workerSemaphore.Release(1);
                }

                // Rows stays set until logging has used its count, then is cleared.
                this.ReportResults(currThread);
                
                currThread.Rows = null;
            }
            return nx;
            
        }
        
        
        /// <summary>
        /// Returns true when a queued token is available, moving to the next page and nulling
        /// CachedRows so GetPending fetches it. An empty queue or a null or empty token returns
        /// false. The dequeued token itself is not used; the page's request is started by the
        /// dispatcher.
        /// </summary>
        public override bool IsEmpty() {
        lock (queueLock)
        {
            if ( (pendingTokens.Count == 0) || Utilities.IsNullOrEmpty(pendingTokens.Dequeue()) )
                return false;

            pageIndex++;
            CachedRows = null;
            return true;
        }
        }
        
        
        /// <summary>
        /// Clears the cached page and sets stopped, which ends FetchPage waits, QueueNextPage and
        /// the dispatcher. Slots still executing have GetRows called on their command, then the
        /// query is released on the connection by its id.
        /// </summary>
        public override void Enqueue() {
            base.Enqueue();
            stopped = true;

            for (int index = 0; index < this.workers.Length; index ++)
            {
                if (this.workers[index].State == 1)
                    this.workers[index].Command.GetRows();
            }
            PagedQueryRequest.ReleaseQuery(this.Connection, this.Query.GetQueryId());
        }
        
    
        /// <summary>
        /// Ignores entries without a token, entries after stop and repeats of the token this slot
        /// already recorded. With mode bit two or eight set, nothing is queued.
        /// </summary>
        private void QueueNextPage(ThreadedPagedQuery.WorkerSlot worker, Asn1Codec.FeedElement item) {
            string nextToken = item.GetAttr("rows@next", false);

            // We don't need to requery if there are no more results.
            // Also don't requery if the query is stopped.
            if (!Utilities.IsNullOrEmpty(nextToken) && !this.stopped) {

                if ( (worker.NextToken == null) || !worker.NextToken.Equals(nextToken) ) {
                
                    // Proceed only if 'schema mode' is off.
                    if (CacheFlags.HasBitTwo(this.Mode) || CacheFlags.HasBitEight(this.Mode)) { 
                        return;
                    }

                    worker.NextToken = nextToken;
                    
                    lock (queueLock)
                    {
                        pendingTokens.Enqueue(nextToken);
                    }
                    // One release per token wakes the dispatcher for one page.
                    dispatchSignal.Release(1);
                }
            }
        }


            /// <summary>
            /// Starts the next page's request in the next ring slot, passing completed's NextToken
            /// as 'rows@next'. It blocks on workerSemaphore while maxThreads requests are
            /// outstanding. Errors are logged and rethrown, which makes DispatchLoop set stopped.
            /// </summary>
            private void StartNextWorker(ThreadedPagedQuery.WorkerSlot completed) {
        try {
            // Locking the slot array serializes dispatch, so nextWorker and startedPage advance
            // one page at a time.
            lock (this.workers)
            {
                // Find the next open thread.
                this.nextWorker ++;
                ThreadedPagedQuery.WorkerSlot worker = this.workers[(this.nextWorker % this.workers.Length)];

                this.workerSemaphore.WaitOne();
                lock (worker)
                {
                    StartTicks = SystemHelper.NowUnixMillis();
                    
                    ExtraInfoMap pageArguments = ThreadedPagedQuery.CloneArguments(this.Arguments);
                    pageArguments.Put("rows@next", completed.NextToken);
    
                    worker.NextToken = null;
                    worker.StartTicks = SystemHelper.NowUnixMillis();
    
                    QueryRequestBase request = Factory.CreateExtendedContext(this.Query, this.Parameters, this.Timeout, this.Mode, this.Context, pageArguments, this.Listener, worker);
                    worker.Reader = new Asn1Codec.RetryingOperation(Connection, request);
                    worker.Reader.ExecuteOnce();
                    worker.Command = request;
                    worker.State = 1;
                    // Publishing startedPage and pulsing under the slot lock lets a FetchPage
                    // waiting on this slot proceed.
                    startedPage = this.nextWorker;
                    System.Threading.Monitor.PulseAll(worker);
                }
            }
        }
        catch (Exception ex) {
          LogError(ex);
          throw new NamedException("", ErrorFormatter.Format(ex));
        }
    }

 private void LogError(Exception error) {
        Connection.SetAttribute ("Error: " + Utilities.GetMessage(error), 0);
    }


    private void ReportResults(ThreadedPagedQuery.WorkerSlot worker) {
        // With PagingOptions set, a slot with no next token is treated as the last page, and the
        // query summary reports RowsReturned plus this page. Example: pages of 100, 100 and 40 log
        // 240. Otherwise the page's count is added to RowsReturned.
        if(Utilities.IsNullOrEmpty(worker.NextToken) && base.PagingOptions != null) {
            LogPage(this.Connection, worker);
            LogQuery(this.Connection, this.Query.GetQuery(), 0, worker, this.RowsReturned);
        }
        else {
            this.RowsReturned += worker.Rows.GetCount();
            LogPage(Connection, worker);
        }
    }

    /// <summary>
    /// Elapsed time is EndTicks minus StartTicks, where EndTicks is set by SetPosition.
    /// </summary>
    private static void LogPage(CacheDataConnection connection, ThreadedPagedQuery.WorkerSlot worker)
    {
        TextBuilder text = new TextBuilder();
        text.Append(MessageCatalog.Format("Page successful: {0} results ({1} ms).", new object[] { worker.Rows.GetCount(), worker.EndTicks - worker.StartTicks }));
                
        if (worker.NextToken != null) {
            text.Append(" ").Append(MessageCatalog.Format("NextPage: [{0}].", new object[] { worker.NextToken }));
        }
                
        connection.SetAttribute(text.ToString(), 2);
    }

        /// <summary>
        /// Adds a schema-only note when mode has bit two, and reports the row total only when the
        /// parsed query has a SELECT.
        /// </summary>
        private static void LogQuery(CacheDataConnection connection, SqlParser parser, int mode, WorkerSlot worker, int rowsBefore)
        {
            TextBuilder text = new TextBuilder();
            text.Append(MessageCatalog.Format("Executed query: [{0}].", new object[] { parser.GetOriginal() }));
            
            if (CacheFlags.HasBitTwo(mode)) {
                text.Append(" ").Append(MessageCatalog.Format("Mode: [Schema Only].", new object[0]));    
            }

            if (parser.GetSelect() != null) { 
                text.Append(" ").Append(MessageCatalog.Format("Success: {0} results ({1} ms).", new object[] { rowsBefore + worker.Rows.GetCount(), worker.EndTicks - worker.StartTicks }));
            }
            else {
                text.Append(" ").Append(MessageCatalog.Format("Success: ({0} ms).", new object[] { worker.EndTicks - worker.StartTicks }));
            }

            connection.SetAttribute(text.ToString(), 1);
        }
    
    
    /// <summary>
    /// Waits up to 200 ms for a signal: on a signal it starts a page, and on timeout it returns
    /// only when stopped. After an error it sets stopped and keeps looping until the next timeout.
    /// </summary>
    private void DispatchLoop() {
        while (true) {

            try {
                bool wait = dispatchSignal.WaitOne(200);
                if (wait) {
                    // The slot started most recently supplies the token, since QueueNextPage
                    // stored it on that slot.
                    this.StartNextWorker(this.workers[(this.nextWorker % this.workers.Length)]);
                } else if (stopped) {
                    return;
                }
            }
            catch (Exception e) {
                // Stop dispatching further pages and log the error.
                stopped = true;
                LogError(e);
            }
        }
    }

    // Threading nested class, used to handle query-specific instructions.
    internal sealed class WorkerSlot : Asn1Codec.IResponseWriter, Asn1Codec.CursorOptions {
        /// <summary>
        /// Query whose QueueNextPage receives this slot's feed entries.
        /// </summary>
        private ThreadedPagedQuery owner = null;
        /// <summary>
        /// A placeholder to say if the thread is clear (0), executing (1), or done (2).
        /// </summary>
        public int State = 0;
        /// <summary>
        /// The <c>PreparedQuery</c> corresponding to the next chunk of data.
        /// </summary>
        public QueryRequestBase Command = null;
        /// <summary>
        /// The executor reading the results of the thread.
        /// </summary>
        public Asn1Codec.RetryingOperation Reader = null;
        // A placeholder for the current list.
        public ExpressionList<Binding> Rows = new ExpressionList<Binding>();
        /// <summary>
        /// For tracking the next page token for this thread.
        /// </summary>
        public string NextToken = null;
        /// <summary>
        /// For tracking the threads.
        /// </summary>
        public int WorkerIndex = 0;

        // Keeping track of request start/end for logging
        public long StartTicks = 0;
        public long EndTicks = 0;

        public WorkerSlot(ThreadedPagedQuery owner)  {
            this.owner = owner;
        }
        
        /// <summary>
        /// Passes each feed element this slot's writer receives to the owning query, which may
        /// queue the next page.
        /// </summary>
        public void WriteEntry(Asn1Codec.RequestContext context, Asn1Codec.FeedElement item) {
            owner.QueueNextPage(this, item);
        }
        
        /// <summary>
        /// Status 3 stamps EndTicks, the end time used in the page and query log lines.
        /// </summary>
        public void SetPosition(int status) {
            if (status == 3) {
                EndTicks = SystemHelper.NowUnixMillis();
            }
        }
    }

}
}
