/*
 * Runs one call (a named operation, a file call or an invoker) on a background worker thread and
 * passes its results to a reader through a bounded queue. While the call runs it hands each result
 * to Write, which first forwards it to a chained iterator and then enqueues a name-value
 * structure. Readers use HasNext and ReadNext; these start the worker on first use, wait in 20 ms
 * polls and dequeue under a shared lock, and every change to the queue, state or settings pulses
 * that lock. State moves from Idle to Running when the worker starts, to Aborting on Abort or a
 * failed write, and to Finished when the worker ends. Errors from the call are queued as
 * exceptions and rethrown to whoever reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;

namespace MelmeTro
{
	/// <summary>
	/// Holds only string constants for entry kinds, access mode letters, type letters and an
	/// encoding name; it keeps no state.
	/// </summary>
	internal sealed class ConstStrings
	{
		#region Methods

		public ConstStrings()
		{
		}

		#endregion // Method
		#region Constants

		public const string STRING_FILE = "file";
		public const string STRING_DIRECTORY = "dir";
		public const string STRING_ALL = "all";
		public const string STRING_UNKNOWN = "unknown";
		public const string STRING_MODE_READ = "r";
		public const string STRING_MODE_WRITE = "w";
		public const string STRING_MODE_PLUS = "+";
		public const string STRING_TYPE_FILE = "f";
		public const string STRING_TYPE_BINARY = "b";
		public const string STRING_EMPTY = "";
		public const string STRING_UTF8 = "utf-8";
		#endregion
	}
}

namespace MelmeTro
{
    /// <summary>
    /// Instances come only from GetOpIterator, because all three constructors are private.
    /// </summary>
    internal sealed class OpIterator : IterBase
    {
        #region Constants
        /// <summary>
        /// Default bound on queued results. Queued exceptions do not count against it.
        /// </summary>
        private const int DefaultQueueSize = 5000;
        /// <summary>
        /// Kept in milliseconds: 120000 ms is 120 seconds. GetTimeout divides by 1000 and
        /// SetTimeout multiplies by 1000.
        /// </summary>
        private const int DefaultTimeout = 120000;

        /// <summary>
        /// Milliseconds that Abort waits for the worker to reach Finished before it interrupts the
        /// thread.
        /// </summary>
        private const int AbortWait = 2000;
        /// <summary>
        /// Discard drops a result that arrives while the queue is full. Block makes the writer wait
        /// for room.
        /// </summary>
        public const int OverflowDiscard = 0;
		public const int OverflowBlock = 1;

        /// <summary>
        /// IsFinished is true only in StateFinished with an empty queue, so queued items outlive
        /// the worker.
        /// </summary>
        public const int StateIdle = 0;
        public const int StateRunning = 1;
        public const int StateAborting = 2;
        public const int StateFinished = 3;
        /// <summary>
        /// Chooses which of operation, File or Invoker RunThread calls and GetInfo reports.
        /// </summary>
        private const int CallTypeOperation = 0;
        private const int CallTypeFile = 1;
        private const int CallTypeInvoker = 2;
        /// <summary>
        /// StartThreadIfNecessary treats NoWait as "start and return". Any positive value is a wait
        /// limit in milliseconds, and any other value, including WaitForever, waits with no limit.
        /// </summary>
        public const int WaitForever = -1;
        public const int NoWait = 0;
        #endregion

        #region Members
        /// <summary>
        /// Holds ZTaglessWriter results and MirorelException items in arrival order. The worker
        /// writes to it, the reader takes from it, and syncRoot guards it.
        /// </summary>
        private Queue queue;
        /// <summary>
        /// Stays null until the first start and is never reset afterwards, so the worker starts at
        /// most once.
        /// </summary>
        private Thread thread;

        private readonly object syncRoot;
        /// <summary>
        /// The exception behind an abort. Write throws it into the running call, and RunThread
        /// recognises it so it is not queued a second time.
        /// </summary>
        private MirorelException error;
        /// <summary>
        /// Epoch time of the last start or dequeue. Zero turns off the timeout check.
        /// </summary>
        private long lastReadTime;
        /// <summary>
        /// This iterator's own copy of the caller's global context, which the worker runs against.
        /// </summary>
        private OpContext context;
        private string operation;
        private int overflowPolicy;
        private StateSemaphore semaphore;
		private Fields fields;

        /// <summary>
        /// Holds the settings and state that both the worker and the reader read.
        /// </summary>
        internal sealed class Fields
        {
            #region Methods
            internal Fields()
            {
            }

            #endregion // Method
            #region Members

            internal int State = OpIterator.StateIdle;
            internal MirorelFile File = null;
            internal Invoker Invoker = null;
            internal ResultIterator Parameters = null;
            internal int CallType = OpIterator.CallTypeOperation;
            internal int QueueSize = OpIterator.DefaultQueueSize;
            internal int Timeout = OpIterator.DefaultTimeout;
            internal IterBase OtherIterator = null;
            #endregion
        }

        #endregion
        #region Methods

        /// <summary>
        /// Named-operation form. All three constructors run the same reset, then set only their
        /// call type and target.
        /// </summary>
        private OpIterator(CallContext mirorelContext, string text, ResultIterator parameters)
        {
            fields = new Fields();
            queue = new Queue(OpIterator.DefaultQueueSize);

            thread = null;
            syncRoot = new object();

            fields.State = OpIterator.StateIdle;
            error = null;
            lastReadTime = 0;
            context = null;
            operation = null;
            fields.File = null;
            fields.Invoker = null;
            fields.Parameters = null;

            fields.CallType = OpIterator.CallTypeOperation;
            fields.QueueSize = OpIterator.DefaultQueueSize;
            this.overflowPolicy = OpIterator.OverflowDiscard;
            fields.Timeout = OpIterator.DefaultTimeout;
            fields.OtherIterator = null;
            semaphore = null;

            // GetOpContextCopy returns null when the caller has no global context.
            context = GetOpContextCopy(mirorelContext.GetGlobalContext(), this);

            fields.CallType = OpIterator.CallTypeOperation;
            operation = text;
            fields.Parameters = parameters;
        }

        /// <summary>
        /// File-call form. It stores the file object in fields.File and uses CallTypeFile.
        /// </summary>
        private OpIterator(CallContext mirorelContext, MirorelFile mirorelCallObject, ResultIterator parameters)
        {
            fields = new Fields();
            queue = new Queue(OpIterator.DefaultQueueSize);

            thread = null;
            syncRoot = new object();

            fields.State = OpIterator.StateIdle;
            error = null;
            lastReadTime = 0;
            context = null;
            operation = null;
            fields.File = null;
            fields.Invoker = null;
            fields.Parameters = null;

            fields.CallType = OpIterator.CallTypeOperation;
            fields.QueueSize = OpIterator.DefaultQueueSize;
            this.overflowPolicy = OpIterator.OverflowDiscard;
            fields.Timeout = OpIterator.DefaultTimeout;
            fields.OtherIterator = null;
            semaphore = null;

            context = GetOpContextCopy(mirorelContext.GetGlobalContext(), this);

            fields.CallType = OpIterator.CallTypeFile;
            fields.File = mirorelCallObject;
            fields.Parameters = parameters;
        }

        /// <summary>
        /// Invoker form. RunThread later calls Invoke on this object with the copied context.
        /// </summary>
        private OpIterator(CallContext mirorelContext, Invoker invokerObj, ResultIterator parameters)
        {
            fields = new Fields();
            queue = new Queue(OpIterator.DefaultQueueSize);

            thread = null;
            syncRoot = new object();

            fields.State = OpIterator.StateIdle;
            error = null;
            lastReadTime = 0;
            context = null;
            operation = null;
            fields.File = null;
            fields.Invoker = null;
            fields.Parameters = null;

            fields.CallType = OpIterator.CallTypeOperation;
            fields.QueueSize = OpIterator.DefaultQueueSize;
            this.overflowPolicy = OpIterator.OverflowDiscard;
            fields.Timeout = OpIterator.DefaultTimeout;
            fields.OtherIterator = null;
            semaphore = null;

            context = GetOpContextCopy(mirorelContext.GetGlobalContext(), this);

            fields.CallType = OpIterator.CallTypeInvoker;
            fields.Invoker = invokerObj;
            fields.Parameters = parameters;
        }

        /// <summary>
        /// A null set is ignored. Parameters are saved into this iterator's copied context, not
        /// into the caller's.
        /// </summary>
        private void SetCreateParameters(NameValueStructure nvs)
        {
            if (nvs == null)
            {
                return;
            }

			GloStuff.SaveParameters(context, (IDictionary)nvs);
        }

        /// <summary>
        /// The chained iterator receives every written result before this iterator queues its own
        /// copy.
        /// </summary>
        private void SetOtherIterator(IterBase otherIter)
        {
            fields.OtherIterator = otherIter;
        }

        public int GetQueueSize()
        {
            int result;
            lock (syncRoot)
            {
                result = fields.QueueSize;
            }
            return result;
        }

        /// <summary>
        /// Rejects zero and negative sizes. PulseAll wakes a writer blocked on a full queue so it
        /// can test the new bound at once.
        /// </summary>
        public void SetQueueSize(int size)
        {
            if (size <= 0)
            {
                throw new MirorelException(
                    "mirorel:iterator",
                    "Invalid queue size.");
            }
            if (fields.QueueSize != size)
            {
                lock (syncRoot)
                {
                    fields.QueueSize = size;
                    Monitor.PulseAll(syncRoot);
                }
            }
        }

        public int GetOverflowPolicy()
        {
            int result;
            lock (syncRoot)
            {
                result = overflowPolicy;
            }
            return result;
        }

        /// <summary>
        /// Accepts only the two policy values. A change pulses the lock so a blocked writer sees it
        /// on its next check.
        /// </summary>
        public void SetOverflowPolicy(int mode)
        {
            if ((mode != OverflowDiscard) && (mode != OverflowBlock))
            {
                throw new MirorelException(
                    "mirorel:iterator",
                    "Unknown overflow policy.");
            }
            if (this.overflowPolicy != mode)
            {
                lock (syncRoot)
                {
                    this.overflowPolicy = mode;
                    Monitor.PulseAll(syncRoot);
                }
            }
        }

        /// <summary>
        /// Converts to seconds: a stored 120000 is returned as 120.
        /// </summary>
        public int GetTimeout()
        {
            int result;
            lock (syncRoot)
            {
                result = fields.Timeout / 1000;
            }
            return result;
        }

        /// <summary>
        /// Stores milliseconds: 30 becomes 30000. A value of zero or less turns off both the stamp
        /// in UpdateReadTime and the check in CheckForTimeout.
        /// </summary>
        public void SetTimeout(int seconds)
        {
            if (fields.Timeout != seconds)
            {
                lock (syncRoot)
                {
                    fields.Timeout = seconds * 1000;
                }
            }
        }

        /// <summary>
        /// A queued error left unread keeps this false even after the worker has ended.
        /// </summary>
        public bool IsFinished()
        {
            bool result = (fields.State == StateFinished) && (queue.Count <= 0);
            return result;
        }

        /// <summary>
        /// The semaphore is released with the new state on every later state change.
        /// </summary>
        public void SetSemaphore(StateSemaphore semaphoreRef)
        {
            semaphore = semaphoreRef;
        }

        /// <summary>
        /// Builds a one-record result from the context's information plus the live settings. Unlike
        /// GetTimeout, the timeout here is reported in milliseconds.
        /// </summary>
        public ResultIterator GetInfo()
        {
            ZTaglessWriter query = context.GetOpContextInformation();

            query.AddItem("state",
                fields.State.ToString());

            query.AddItem("isrunning",
                (fields.State == StateRunning) ? "True" : "False");
            query.AddItem("isfinished",
                IsFinished() ? "True" : "False");

            query.AddItem("timeout",
                fields.Timeout.ToString());

            query.AddItem("overflowpolicy",
                this.overflowPolicy.ToString());

            query.AddItem("sizeofqueue",
                fields.QueueSize.ToString());

            query.AddItem("lastreadtime",
                lastReadTime.ToString());

            query.AddItem("countofqueue",
                queue.Count.ToString());

            // The operation entry is the operation name, the file's text, a fixed label for
            // invokers, or the unknown type number.
            if (fields.CallType == CallTypeOperation)
            {
                query.AddItem("operation", operation);
            }
            else if (fields.CallType == CallTypeFile)
            {
                query.AddItem(
                    "operation",
                    fields.File.ToString());
            }
            else if (fields.CallType == CallTypeInvoker)
            {
                query.AddItem(
                    "operation",
                    "MIRORELFileExec");
            }
            else
            {
                query.AddItem(
                    "operation",
                    "Unknown type: " + fields.CallType);
            }

            Recordset opIterResult = new Recordset(query);

            return opIterResult;
        }

        /// <summary>
        /// Starts the worker if needed and waits up to timeout for an item. For example,
        /// HasNext(NoWait) on a new iterator starts the worker and returns false at once, because
        /// nothing is queued yet.
        /// </summary>
        public bool HasNext(int timeout)
        {
            CheckForTimeout();

            StartThreadIfNecessary(timeout);

            bool rtnCode = (queue.Count > 0);

            return rtnCode;
        }

        /// <summary>
        /// Waits until an item is queued or the worker finishes, then wraps the item as a finished
        /// Recordset. A queued exception is thrown instead, and so is an empty queue after the
        /// worker has finished.
        /// </summary>
        public ResultIterator ReadNext()
        {
		    Recordset retObj = new Recordset(ReadNextWriter());
            retObj.FinishedRecordset(true);

			return retObj;
		}

        /// <summary>
        /// Takes the same path as ReadNext but passes false to ReadNextResult.
        /// </summary>
        public ResultIterator ReadNextUnlocked()
        {
            Recordset retObj = new Recordset(ReadNextResult(false));
            retObj.FinishedRecordset(true);
            return retObj;
        }

        /// <summary>
        /// Waits with no limit for the next result and merges it into the caller's global parameter
        /// values, then stores the merged values back.
        /// </summary>
        public void CopyToContext(MirorelContext mirorelContext)
        {
            if (mirorelContext == null)
            {
				throw new MirorelException("mirorel:iterator", "The mirorelContext must be set.");
            }
            StartThreadIfNecessary(WaitForever);
			OpContext globalContext = ((CallContext)mirorelContext).GetGlobalContext();
			ZTaglessWriter mirorelNVS = globalContext.GetParametersValues();
			mirorelNVS.Merge(ReadNextWriter(), false);
			globalContext.SetParametersValues(mirorelNVS);
        }

        /// <summary>
        /// Acts only while Running. Setting Aborting makes the worker's next Write throw the stored
        /// exception. The loop then polls every 20 ms; Monitor.Wait releases syncRoot so the
        /// worker's final SetGlobalState can take it.
        /// </summary>
        public void Abort(MirorelException exception)
        {
            if (fields.State != StateRunning)
            {
                return; 
            }
            SetErrorObject(exception);
            SetGlobalState(StateAborting);
            lock (syncRoot)
            {
                long initialTime = MirorelDateTime.GetCurrentEpochTime();
                while (fields.State != StateFinished)
                {
                    Monitor.Wait(syncRoot, 20);
                    if ((MirorelDateTime.GetCurrentEpochTime() - initialTime)
                        > AbortWait)
                    {
                        // After AbortWait ms without Finished, the thread is interrupted.
                        // RunThread catches ThreadInterruptedException.
                        thread.Interrupt();
                        // The thread stays set, so a later StartThreadIfNecessary starts no new worker.
                        SetGlobalState(StateFinished);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called on the worker thread with each result of the running call. With WriteAll
        /// security, all name-values are copied and the writer is cleared with "*"; otherwise only
        /// the particulars are copied.
        /// </summary>
        public void Write(OpContext globalContext, ZTaglessWriter wrt)
        {
            if (fields.OtherIterator != null)
            {
                fields.OtherIterator.Write(globalContext, wrt);
            }

			ZTaglessWriter respNVS = null;
            if ((globalContext.globalSecurity != null) &&
                (globalContext.globalSecurity.WriteAll))
            {
                respNVS = ZTaglessWriter.GetNameValueStructure(wrt, false);
                wrt.Clear("*");
            }
            else
            {
				respNVS = ZTaglessWriter.GetParticulars(wrt, false);
			}
            WriteResult(respNVS);

            // The abort check runs after the result is queued. Throwing here is how Abort stops
            // the call, with a Failure used when no exception was stored.
            if (fields.State == StateAborting)
            {
                if (error == null)
                {
                    error = new Failure(null);
                }
                throw error;
            }
        }

        /// <summary>
        /// Stamps the current time, or 0 when the timeout is off so that CheckForTimeout skips.
        /// </summary>
        private void UpdateReadTime()
        {
            lock (syncRoot)
            {
                lastReadTime = ((fields.Timeout > 0)
                    ? MirorelDateTime.GetCurrentEpochTime() : 0);
            }
        }

        /// <summary>
        /// Throws when more than Timeout ms have passed since the last read. With Timeout 120000
        /// and a last read at T, any check after T+120000 throws. This happens on the reader and
        /// also on the writer, where WriteResult turns it into an abort.
        /// </summary>
        private void CheckForTimeout()
        {
            if ((lastReadTime > 0) &&
                (fields.Timeout > 0) &&
                ((MirorelDateTime.GetCurrentEpochTime() - lastReadTime) > fields.Timeout))
            {
                throw new MirorelException(
                    "mirorel:iterator",
                    "Timeout.");
            }
        }

        private ZTaglessWriter ReadNextWriter()
        {
            ZTaglessWriter retObj = ReadNextResult(true);
            return retObj;
        }

        /// <summary>
        /// Starts the worker or waits for it, then dequeues one item under the lock.
        /// </summary>
        private ZTaglessWriter ReadNextResult(bool getLock)
        {
            CheckForTimeout();

            StartThreadIfNecessary(WaitForever);

			object readObj = null;
            lock (syncRoot)
            {
                // The queue can be empty here only when the worker finished without leaving items.
                if (queue.Count <= 0)
                {
                    throw new MirorelException(
                        "mirorel:iterator",
                        "No available item.");
                }

                readObj = queue.Dequeue();

                // A read resets the timeout clock, and the pulse wakes a writer blocked on a full
                // queue.
                UpdateReadTime();

                Monitor.PulseAll(syncRoot);
            }

            if (readObj == null)
            {
                throw new MirorelException(
                    "mirorel:iterator",
                    "Null item.  Should not happen.");
            }
            else if (readObj is MirorelException)
            {
                // An error queued by the worker surfaces on the reader's thread at this point in
                // the order.
                throw (MirorelException)readObj;
            }

			return (ZTaglessWriter)readObj;
        }

		/// <summary>
		/// Exceptions are queued even past the bound, so errors are not dropped. For example, with
		/// QueueSize 2, two items queued and Discard set, a third result is silently lost.
		/// </summary>
		private void WriteResult(object writeObj)
        {
            try
            {
                CheckForTimeout();

                lock (syncRoot)
                {
                    if ((queue.Count < fields.QueueSize) ||
                        (writeObj is MirorelException))
                    {
                        queue.Enqueue(writeObj);
                        Monitor.PulseAll(syncRoot);
                        return;
                    }

                    switch (this.overflowPolicy)
                    {
                        case OverflowDiscard:
                            break;

                        case OverflowBlock:
                            // Waits in 20 ms polls for room. If Aborting is set, the loop ends and
                            // the item is queued past the bound.
                            while ((queue.Count >= fields.QueueSize) &&
                                (fields.State != StateAborting))
                            {
                                Monitor.Wait(syncRoot, 20);
                                CheckForTimeout();
                            }
                            queue.Enqueue(writeObj);
                            Monitor.PulseAll(syncRoot);
                            break;

                        default:
                            throw new MirorelException(
                                "mirorel:iterator",
                                "Unknown overflow policy.");
                    }
                }
            }
            catch (MirorelException exception)
            {
                // This runs on the worker, so it marks Aborting and lets Write unwind the call.
                if (fields.State == StateRunning)
                {
                    SetErrorObject(exception);
                    SetGlobalState(StateAborting);
                }
                return ;
            }
        }

		/// <summary>
		/// Returns at once while items are queued. Otherwise it starts the worker once, setting
		/// Running before Start so that RunThread and Abort both see a running state.
		/// </summary>
		private void StartThreadIfNecessary(int timeout)
        {
            if (queue.Count > 0)
            {
                return;
            }

            lock (syncRoot)
            {
                if (thread == null)
                {
                    thread = new Thread(new ThreadStart(RunThread));
                    thread.IsBackground = true;
                    SetGlobalState(StateRunning);
                    UpdateReadTime();
                    thread.Start();
                }

                if (timeout == NoWait)
                {
                    return;
                }

                // With timeout 500 the wait ends at now+500, on the first queued item, or at
                // Finished. A value of 0 means no end time.
                long timeoutAbsolute = (timeout > 0) ?
                    (MirorelDateTime.GetCurrentEpochTime() + timeout) : 0;
                while ((queue.Count <= 0) &&
                    (fields.State != StateFinished) &&
                    ((timeoutAbsolute == 0) ||
                        (timeoutAbsolute > MirorelDateTime.GetCurrentEpochTime())))
                {
                    CheckForTimeout();
                    Monitor.Wait(syncRoot, 20);
                }
            }
        }

        private void SetErrorObject(MirorelException exception)
        {
            lock (syncRoot)
            {
                error = exception;
            }
        }

		/// <summary>
		/// The pulse wakes waiters in Abort, StartThreadIfNecessary and blocked writes. The
		/// semaphore is released under the same lock, with the state just set.
		/// </summary>
		private void SetGlobalState(int newState)
        {
            lock (syncRoot)
            {
                fields.State = newState;
                Monitor.PulseAll(syncRoot);
                if (semaphore != null)
                {
                    semaphore.ReleaseWithState(fields.State);
                }
            }
        }

        /// <summary>
        /// Worker body. It checks for Aborting before and after converting the parameters, so an
        /// abort requested before the call starts skips the call.
        /// </summary>
        private void RunThread()
        {
            try
            {
                Thread.CurrentThread.Name = "MelmeTro op iterator caller";

                if (fields.State == StateAborting)
                {
                    return;
                }

                ZTaglessWriter params_OV = null;
                if (fields.Parameters != null)
                {
                    // Parameters are read as a Recordset and converted to a writer for the call.
                    params_OV = ((Recordset) fields.Parameters).ToWriter();
                }

                if (fields.State == StateAborting)
                {
                    return;
                }

                if (fields.CallType == CallTypeOperation)
                {
                    context.CallOperation(operation, params_OV, null, null, null);
                }
                else if (fields.CallType == CallTypeFile)
                {
                    context.CallMirorelFile(
                        fields.File,
                        params_OV,
                        null,
                        null,
                        null);
                }
                else if (fields.CallType == CallTypeInvoker)
                {
                    // The parameters are set as the result object before Invoke. DecOpCount runs
                    // in finally only when parameters were given, even if Invoke throws.
                    try
                    {
                        if (params_OV != null)
                        {
                            context.SetResultObject(params_OV);
                        }
                        fields.Invoker.Invoke(context);
                    }
                    finally
                    {
                        if (params_OV != null)
                        {
                            context.DecOpCount();
                        }
                    }
                }
                else
                {
                    throw new MirorelException(
                        "mirorel:iterator",
                        "Unknown call type: " + fields.CallType + ".");
                }
            }
            catch (MirorelException exception)
            {
                // An exception equal to the stored error is the one Write threw for the abort, so
                // it is not queued again. Any other error is queued for the reader.
                if (!Equals(exception, error))
                {
                    WriteResult(exception);
                }
            }
            catch (ThreadInterruptedException)
            {
                // Abort interrupted the worker; the state is set to Finished below.
            }
            finally
            {
                // Always reached, so every reader wait ends. IsFinished turns true once the queue
                // has been read empty.
                SetGlobalState(StateFinished);
            }
        }
        #endregion // Methods
        #region Static Methods

		/// <summary>
		/// Duplicates the context with its output location and timeout and copies the security pair
		/// and op count. It then copies only those global properties whose names appear in the
		/// security name list and that have a value.
		/// </summary>
		private static OpContext GetOpContextCopy(OpContext otherCtx, IterBase iterObj)
		{
			if (otherCtx == null)
                return null;

			OpContext newRbsContext = (OpContext)otherCtx.DuplicateObject(iterObj, otherCtx.outputLocation, otherCtx.globalTimeout);

			newRbsContext.globalSecurity = NVPair.GetNVPair(otherCtx.globalSecurity);
			newRbsContext.opCount = otherCtx.opCount;

			for (int i = 0; i < newRbsContext.globalSecurity.Names.Count(); i++)
			{
				string nv = (string)otherCtx.globalSecurity.Names.GetName(i);
				if (otherCtx.globalProperties.Get(nv) != null)
				{
					newRbsContext.globalProperties.Set(nv, otherCtx.globalProperties.Get(nv));
				}
			}

			return newRbsContext;
		}

		/// <summary>
		/// A null or string call object means a named operation, MirorelFile means a file call,
		/// and Invoker means an invoker call. Any other type throws. startNow starts the worker
		/// without waiting.
		/// </summary>
		public static OpIterator GetOpIterator(CallContext mirorelContext, Object rbsCallObject, ResultIterator parameters, NameValueStructure createParams, IterBase otherIter, bool startNow)
        {
			// A missing context throws before any iterator is built.
			if (mirorelContext == null)
			{
				throw new MirorelException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
			}

			OpIterator returnIter = null;
            if ((rbsCallObject == null) || (rbsCallObject is string))
            {
                returnIter = new OpIterator(mirorelContext, (string)rbsCallObject, parameters);
            }
            else if (rbsCallObject is MirorelFile)
            {
                returnIter = new OpIterator(mirorelContext, (MirorelFile)rbsCallObject, parameters);
            }
            else if (rbsCallObject is Invoker)
            {
                returnIter = new OpIterator(mirorelContext, (Invoker)rbsCallObject, parameters);
            }
            else
            {
                throw new MirorelException(
                    "mirorel:iterator",
                    "Unknown call type.  Shouldn't happen!");
            }

            // Create parameters and the chained iterator are set before any start, so the worker
            // sees them.
            if (createParams != null)
            {
                returnIter.SetCreateParameters(createParams);
            }
            if (otherIter != null)
            {
                returnIter.SetOtherIterator(otherIter);
            }
            // NoWait starts the worker and returns without waiting for a result.
            if (startNow)
            {
                returnIter.StartThreadIfNecessary(NoWait);
            }

            return returnIter;
        }
		#endregion // Static Methods
    }
}
