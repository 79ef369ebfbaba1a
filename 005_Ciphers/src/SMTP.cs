using System;
using System.Threading;

namespace Ciphers
{
    internal sealed class EventWorker
    {
        private FeedSession session;
        /// <summary>
        /// Stop sets this under the queue lock. The loop reads it only at the end of an iteration,
        /// so the current script finishes first.
        /// </summary>
        public bool StopRequested;
        private Sha384Hash.Holder holder;

        public EventWorker(FeedSession owner, ObjectList queue)
        {
            holder = new Sha384Hash.Holder();
            object empty = null;
            holder.Context = empty as ObjectList;

            this.StopRequested = false;
            session = owner;
            object items = queue;
            holder.Context = items as ObjectList;
        }

        /// <summary>
        /// The loop ends when a stop is requested or after 20 consecutive empty checks of the
        /// queue. A later Dispatch starts a new thread when needed.
        /// </summary>
        public void RunLoop()
        {
            int idleCount = 0;
            do
            {
                object current = null;
                // While the session has no channel, the worker waits 500 ms and retries. These
                // waits do not count as idle, and an exception during the wait ends the thread.
                if (null == this.session.GetChannel())
                {
                    try
                    {
                        MelmeTro.BeldeVio.ListFeeds.Pause(500, '·', 'Ç');
                    }
                    catch (System.Exception)
                    {
                        return;
                    }
                }
                else
                {
                    ObjectList queue = this.holder.Context;
                    object lockTarget = queue;
                    CodecBase.EnterLock<object>(queue, '͖', 857);
                    try
                    {
                        // Events are taken from the head under the queue lock, so scripts run one
                        // at a time in the order they were queued.
                        if (holder.Context.GetCount() > 0)
                        {
                            current = (ScriptEvent)holder.Context.Get(0);
                            holder.Context.RemoveAtIndex(0);
                        }
                        else
                        {
                            // The counter resets only when an event is taken, so 20 empty checks
                            // must occur with no event between them.
                            idleCount++;
                            NetworkHelpers.ProcessObjectWithValue(holder.Context, 100);
                        }
                        NetworkHelpers.ReleaseObject(holder.Context);
                    }
                    finally
                    {
                        DefaultCodeBuilder.ReleaseAndSignal<object>(lockTarget as ObjectList, 821, 809);
                    }

                    // In a do-while loop, continue still evaluates the stop and idle condition.
                    if (null == current)
                    {
                        continue;
                    }
                    idleCount = 0;

                    try
                    {
                        // Each event gets a fresh context. Items that are null are passed as null
                        // instead of being wrapped.
                        object scriptContext = this.session.CreateContext(null, null, null);
                        (scriptContext as MelmeTro.MIRORELContext).Call(((ScriptEvent)current).ScriptName, (null == ((ScriptEvent)current).PrimaryItem ? null : new ItemAccessor(((ScriptEvent)current).PrimaryItem)), ((ScriptEvent)current).Callback, (null == ((ScriptEvent)current).SecondaryItem ? null : new ItemAccessor(((ScriptEvent)current).SecondaryItem)), (null == ((ScriptEvent)current).ExtraItem ? null : new ItemAccessor(((ScriptEvent)current).ExtraItem)));
                    }
                    catch (System.Exception ex)
                    {
                        object error = ex;
                        // No error entry is queued when the failing script is the log operation
                        // itself, so a failing log script cannot keep queuing its own failures.
                        if (!ExpressionEvaluator.ld(FeedSession.logOperation) && !ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>((current as ScriptEvent).ScriptName, 920, 898), CsvWriter.TransformValue<string>(FeedSession.logOperation, 69, 95), 917, 1003))
                        {
                            object logEntry = new AnnotationSource();
                            ((AnnotationSource)logEntry).kf("message", IdleFilter.ConcatStrings<string, string, string, string>("Exception caused when trying to execute the event ",
                                (current as ScriptEvent).ScriptName, ".\n", CodecException.GetMessage((System.Exception)error), 379, 344));
                            ((AnnotationSource)logEntry).kf("script", ((ScriptEvent)current).ScriptName);
                            ((AnnotationSource)logEntry).kf("type", "error");
                            ((AnnotationSource)logEntry).kf("timestamp", Logger.Timestamp());
                            // The error entry goes onto the same queue under its lock and runs
                            // later on this worker like any other event.
                            ScriptEvent logEvent = new ScriptEvent(FeedSession.logOperation, (AnnotationSource)logEntry, null, null, null);
                            ObjectList logQueue = holder.Context;
                            lockTarget = logQueue;
                            CodecBase.EnterLock<object>(logQueue, '"', 45);
                            try
                            {
                                FinallyElement.AppendItem<object, System.Collections.ArrayList>(holder.Context, logEvent as ScriptEvent, 876, '̩');
                                NetworkHelpers.ReleaseObject(holder.Context);
                            }
                            finally
                            {
                                System.Threading.Monitor.Exit((ObjectList)lockTarget);
                            }
                        }
                    }
                }
            } while (!this.StopRequested && idleCount < 20);
        }
    }

    internal sealed class ScriptEvent
    {
        public AnnotationSource PrimaryItem = null;
        public System.String ScriptName = "";
        public AnnotationSource SecondaryItem;
        public AnnotationSource ExtraItem;
        public MelmeTro.MIRORELCallback Callback = null;

        public ScriptEvent(string scriptName, AnnotationSource primary, MelmeTro.MIRORELCallback callback, AnnotationSource secondary, AnnotationSource extra)
        {
            this.PrimaryItem = primary;
            this.ScriptName = scriptName;
            this.Callback = callback;
            this.SecondaryItem = secondary;
            this.ExtraItem = extra;
        }
    }

    internal sealed partial class EventQueue
    {
        public FeedSession Host = null;
        private string label;
        private System.Threading.Thread thread;
        private WorkerState workerState;
        /// <summary>
        /// The queue list is created here and shared with the worker, and both lock on that same
        /// list.
        /// </summary>
        public EventQueue(FeedSession session)
        {
            this.Host = null;
            object noWorker = null;
            workerState.State = (EventWorker)noWorker;
            object noQueue = null;
            workerState.Tokens = noQueue as ObjectList;
            thread = null;
            this.Host = session;
            object queue = new ObjectList();
            workerState.Tokens = queue as ObjectList;
            object worker = new EventWorker(session, workerState.Tokens);
            workerState.State = (EventWorker)worker;
        }

        public void Stop()
        {
            ObjectList queue = workerState.Tokens;
            System.Collections.ArrayList lockTarget = queue;
            CodecBase.EnterLock<object>(queue, '̯', 800);
            try
            {
                workerState.State.StopRequested = true;
            }
            finally
            {
                DefaultCodeBuilder.ReleaseAndSignal<object>(lockTarget as ObjectList, 69, 89);
            }
        }

        public void Enqueue(string scriptName, AnnotationSource primary, MelmeTro.MIRORELCallback callback)
        {
            this.Dispatch(scriptName, primary, callback, null, null);
        }

        public void Dispatch(string scriptName, AnnotationSource primary, MelmeTro.MIRORELCallback callback, AnnotationSource secondary, AnnotationSource extra)
        {
            if (!StringUtil.ReturnFalse())
            {
                try
                {
                    // A null or empty script name, or a queue with no host, is ignored without an
                    // error.
                    if (scriptName == null || AtomFeedWriter3.GetStringLength<string>(scriptName, 'ē', 367) < 1 || this.Host == null)
                    {
                        return;
                    }
                    object scriptEvent = new ScriptEvent(scriptName, primary, callback, secondary, extra);
                    ObjectList queue = workerState.Tokens;
                    object lockTarget = queue;
                    CodecBase.EnterLock<object>(queue, 'Ǘ', 472);
                    try
                    {
                        FinallyElement.AppendItem<object, System.Collections.ArrayList>(workerState.Tokens, scriptEvent as ScriptEvent, 1006, 'Ϋ');
                        // Appending and starting the thread happen under one lock. A new thread is
                        // made only when none exists or the existing one fails the check, and it
                        // reuses the same worker and queue.
                        if (thread == null || !ContinueHandler.I<System.Threading.Thread>(thread, 469, 509))
                        {
                            thread = new System.Threading.Thread(new System.Threading.ThreadStart(workerState.State.RunLoop));
                            DsaKeyFactory.X<System.Threading.Thread>(thread, 'Ϝ', 'Ν');
                        }
                        NetworkHelpers.ReleaseObject(workerState.Tokens);
                    }
                    finally
                    {
                        DefaultCodeBuilder.ReleaseAndSignal<object>(lockTarget as ObjectList, 781, 785);
                    }
                }
                catch (System.Exception ex)
                {
                    object error = ex;
                    if (!ExpressionEvaluator.ld(FeedSession.logOperation) && !ObjectStack.AreStringsEqual<string, string>(CsvWriter.TransformValue<string>(scriptName, 592, 586), CsvWriter.TransformValue<string>(FeedSession.logOperation, 59, 33), 494, 400))
                    {
                        object logEntry = new AnnotationSource();
                        (logEntry as AnnotationSource).kf("message", IdleFilter.ConcatStrings<string, string, string, string>("Exception caused when trying to execute the event ", scriptName, ".\n", CodecException.GetMessage((System.Exception)error), 525, 558));
                        ((AnnotationSource)logEntry).kf("script", scriptName);
                        ((AnnotationSource)logEntry).kf("type", "error");
                        (logEntry as AnnotationSource).kf("timestamp", Logger.Timestamp());

                        // A failure while queuing is logged through Enqueue with the same guard
                        // against logging the log operation's own failures.
                        Enqueue(FeedSession.logOperation, (AnnotationSource)logEntry, callback);
                    }
                }
            }
        }


        /// <summary>The worker that runs the queued events and the list they are queued in.</summary>
        private struct WorkerState
        {
            internal EventWorker State;
            internal ObjectList Tokens;
        }
    }
}
