/*
 * Runs one call (a named function, an operation or a script) on a background worker thread and
 * collects each item it produces in a bounded queue that consumers drain one item at a time. The
 * worker's child context is created with this instance as its handler, so produced items arrive
 * through WriteEntry and ProcessItem, are copied and go into Enqueue, while callers block in
 * StartAndWait or Dequeue until an item exists or the run ends. All mutable settings and the
 * lifecycle value live in one shared state object whose Tag guards access, and exceptions thrown
 * by the call are queued so they resurface on the consumer thread.
 */
using System;
using System.Collections;


namespace Ciphers {
	/// <summary>* Runs a feed call on a background thread and queues the items it produces,
	/// so that they can be taken one by one.
	/// *</summary>
	internal sealed class MirorelIterator : IMetadataHandler {
		/// <summary>
		/// Default value for state.Progress, which serves as the queue capacity checked in Enqueue.
		/// </summary>
		private const int DefaultQueueSize = 5000;

		/// <summary>
		/// Default for state.Limit, in milliseconds; the Timeout getter reports it as 120 seconds.
		/// </summary>
		private const int DefaultTimeout = 120000;

		/// <summary>
		/// Longest wait in HandleError for the worker to reach the finished state before StopThread
		/// is called on it.
		/// </summary>
		private const int StopWaitMillis = 2000;

		/// <summary>
		/// Lifecycle values kept in state.ErrorCode: idle, then running once the worker starts,
		/// optionally faulted, and finally finished.
		/// </summary>
		public const int StateIdle = 0;

		public const int StateRunning = 1;

		/// <summary>
		/// Values kept in state.Retries that choose what Enqueue does when the queue is full: drop
		/// the item or wait for room.
		/// </summary>
		public const int OverflowDiscard = 0;

		public const int OverflowBlock = 1;

		public const int StateFaulted = 2;

		public const int StateFinished = 3;

		/// <summary>
		/// Values for callType, which picks the branch in RunOperation and the "operation" text in
		/// GetStatusItem.
		/// </summary>
		private const int CallByName = 0;

		private const int CallByOperation = 1;

		private const int CallByScript = 2;

		public const int NoTimeout = -1;

		public const int TimeoutNone = 0;

		/// <summary>
		/// Holds produced items and queued exceptions; it is shared between the worker thread and
		/// consuming threads.
		/// </summary>
		private System.Collections.Queue queue;

		private FeedContext context;

		private string operationName;

		private MelmeTro.MIRORELItem input;

		/// <summary>
		/// Set once by the chosen constructor to one of the CallBy constants.
		/// </summary>
		private int callType;

		/// <summary>
		/// Shared mutable record: Tag is the lock object, Worker the thread, ErrorCode the
		/// lifecycle state, Progress the queue size, Retries the overflow policy, Limit the timeout
		/// in ms, Ticks the last read time, Sink the listener, Context the extra handler and Owner
		/// the script.
		/// </summary>
		private CertificateStore2.OperationState state;

		/// <summary>
		/// Each of the three constructors resets every field to its default and then stores only
		/// the target its call type needs.
		/// </summary>
		private MirorelIterator(MirorelCallContext callContext, string name, MelmeTro.MIRORELItem item) { queue = new System.Collections.Queue(DefaultQueueSize);
			state = new CertificateStore2.OperationState();
			state.Worker = null;
			state.Tag = new object();
			state.ErrorCode = StateIdle;
			state.Error = null;
			state.Ticks = 0;
			context = null;
			operationName = null;
			state.Operation = null;
			state.Owner = null;
			input = null;
			callType = 0;
			state.Progress = DefaultQueueSize;
			state.Retries = OverflowDiscard;
			state.Limit = DefaultTimeout;
			state.Context = null;
			state.Sink = null;
			// Passing this instance as the handler sends every item the call produces to
			// WriteEntry; the result is null when the caller's underlying context is null.
			context = CreateChildContext(callContext.GetUnderlyingContext(), (IMetadataHandler)this);
			callType = CallByName;
			operationName = name;
			input = item;
		}

		/// <summary>
		/// Same initialisation as the named-function constructor, but stores the operation in
		/// state.Operation for RunOperation and GetStatusItem.
		/// </summary>
		private MirorelIterator(MirorelCallContext callContext, MelmeTro.MIRORELOperation operation, MelmeTro.MIRORELItem item) { queue = new System.Collections.Queue(DefaultQueueSize);
			state = new CertificateStore2.OperationState();
			state.Worker = null;
			state.Tag = new object();
			state.ErrorCode = StateIdle;
			state.Error = null;
			state.Ticks = 0;
			context = null;
			operationName = null;
			state.Operation = null;
			state.Owner = null;
			input = null;
			callType = 0;
			state.Progress = DefaultQueueSize;
			state.Retries = OverflowDiscard;
			state.Limit = DefaultTimeout;
			state.Context = null;
			state.Sink = null;
			context = CreateChildContext(callContext.GetUnderlyingContext(), (IMetadataHandler)this);
			callType = CallByOperation;
			state.Operation = operation;
			input = item;
		}

		/// <summary>
		/// Same initialisation again; the script is kept in state.Owner and is run with Execute on
		/// the child context.
		/// </summary>
		private MirorelIterator(MirorelCallContext callContext, ScriptFeedParser script, MelmeTro.MIRORELItem item) { queue = new System.Collections.Queue(DefaultQueueSize);
			state = new CertificateStore2.OperationState();
			state.Worker = null;
			state.Tag = new object();
			state.ErrorCode = StateIdle;
			state.Error = null;
			state.Ticks = 0;
			context = null;
			operationName = null;
			state.Operation = null;
			state.Owner = null;
			input = null;
			callType = 0;
			state.Progress = DefaultQueueSize;
			state.Retries = OverflowDiscard;
			state.Limit = DefaultTimeout;
			state.Context = null;
			state.Sink = null;
			context = CreateChildContext(callContext.GetUnderlyingContext(), (IMetadataHandler)this);
			callType = CallByScript;
			state.Owner = script;
			input = item;
		}

		/// <summary>
		/// Input parameters go into the child context, so they must be applied before the worker
		/// starts.
		/// </summary>
		private void ApplyInputs(ArgumentTable inputs) { if (inputs != null) {
				FeedSession.ApplyInputParameters(context, (IDictionary)inputs);
			} }

		/// <summary>
		/// This handler receives each produced item in ProcessItem before it is copied into the
		/// queue.
		/// </summary>
		private void SetHandler(IMetadataHandler handler) { state.Context = handler; }

		/// <summary>* Gets the queue size.
		/// @return an <code>int</code> value
		/// *</summary>
		public int SizeOfQueue() { int size; { CodecBase.EnterLock(state.Tag, '\u0300', 783);
				try {
					// The queue size is read under the Tag lock because Enqueue on the worker
					// thread reads it while waiting for room.
					size = state.Progress;
				} finally {
					DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 657, 653);
				}
			}
			return size; }

		/// <summary>* Sets the queue size.
		/// @param size an <code>int</code> value
		/// *</summary>
		public void SizeOfQueue(int size) { if (size <= 0) {
				// A zero or negative size is rejected because it would make every Enqueue count as
				// an overflow.
				throw new MelmeTro.MIRORELException("mirorel:iterator", "Invalid queue size.");
			}
			// After the size changes, the ReleaseObject call on Tag comes before the lock is
			// released, so a producer blocked in Enqueue can check the new size.
			if (state.Progress != size) { CodecBase.EnterLock(state.Tag, '\u0391', 926);
				try {
					state.Progress = size; NetworkHelpers.ReleaseObject(state.Tag);
				} finally {
					DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 318, 290);
				} } }

		/// <summary>* Gets the overflow policy.
		/// @return an <code>int</code> value
		/// *</summary>
		public int OverflowPolicy() { int policy; { CodecBase.EnterLock(state.Tag, 'A', 78);
				try {
					policy = state.Retries;
				} finally {
					DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 1020, 992);
				}
			}
			return policy; }

		/// <summary>* Sets the overflow policy.
		/// @param policy an <code>int</code> value
		/// *</summary>
		public void OverflowPolicy(int policy) { if (!(policy == OverflowDiscard || policy == OverflowBlock)) {
				throw new MelmeTro.MIRORELException("mirorel:iterator", "Unknown overflow policy.");
			}
			if (state.Retries != policy) { CodecBase.EnterLock(state.Tag, '\u01D2', 477);
				try {
					state.Retries = policy; NetworkHelpers.ReleaseObject(state.Tag);
				} finally {
					DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 653, 657);
				} } }

		/// <summary>* Get the timeout in seconds.
		/// @return an <code>int</code> value
		/// *</summary>
		public int Timeout() { int seconds; { CodecBase.EnterLock(state.Tag, '\u01A6', 425);
				try {
					// Integer division truncates; for example, 120000 ms gives 120 and 1500 ms
					// gives 1.
					seconds = state.Limit / 1000;
				} finally {
					DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 324, 344);
				}
			}
			return seconds; }

		/// <summary>* Set the timeout in seconds.
		/// @param seconds an <code>int</code> value
		/// *</summary>
		public void Timeout(int seconds) { if (state.Limit != seconds) { CodecBase.EnterLock(state.Tag, '\u00E6', 233);
				try {
					// Seconds are stored as milliseconds; for example, 30 becomes 30000, the unit
					// CheckTimeout compares against.
					state.Limit = seconds * 1000;
				} finally {
					DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 11, 23);
				} } }

		/// <summary>* Determines whether the underlying operation has completed, including exporting data
		/// to the iterator. This is a non blocking call.
		/// 
		/// @return a <code>boolean</code> value
		/// *</summary>
		public bool IsFinished() { bool finished = state.ErrorCode == StateFinished && !(Int64Codec.GetQueueCount(queue, '\u02FB', '\u02E9') > 0); return finished; }

		/// <summary>* Sets the listener notified of state changes.
		/// @param listener an <code>IIteratorListener</code> value
		/// *</summary>
		public void SetCallback(IIteratorListener listener) { state.Sink = listener; }

		/// <summary>* Returns the state of the iterator.
		/// @return a <code>MelmeTro.MIRORELItem</code> value
		/// *</summary>
		public MelmeTro.MIRORELItem GetStatusItem() { object status = context.NewItem(); ((AnnotationSource)status).kf("state",
				Sha256Hash.ConcatPair<object, object>("", state.ErrorCode, '\u00A8', '\u00DF')); ((AnnotationSource)status).kf("isrunning", state.ErrorCode == StateRunning ? "True" : "False"); ((AnnotationSource)status).kf("isfinished",
						this.IsFinished() ? "True" : "False"); ((AnnotationSource)status).kf("timeout", Sha256Hash.ConcatPair<object, object>("", state.Limit, '\u02C0', '\u02B7')); ((AnnotationSource)status).kf("overflowpolicy",
							Sha256Hash.ConcatPair<object, object>("", state.Retries, '\u0191', '\u01E6')); ((AnnotationSource)status).kf("sizeofqueue", Sha256Hash.ConcatPair<object, object>("", state.Progress, '\u0310', '\u0367')); ((AnnotationSource)status).kf("lastreadtime",
								Sha256Hash.ConcatPair<object, object>("", state.Ticks, '\u00C7', '\u00B0')); ((AnnotationSource)status).kf("countofqueue", Sha256Hash.ConcatPair<object, object>("", Int64Codec.GetQueueCount(queue, '\u008F', '\u009D'), '\u0256', '\u0221')); if (callType == CallByName) {
				((AnnotationSource)status).kf("operation", operationName);
			} else { if (callType == CallByOperation) {
					((AnnotationSource)status).kf("operation", MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(state.Operation, 522, 533));
				} else { if (callType == CallByScript) {
						((AnnotationSource)status).kf("operation", "MIRORELFileExec");
					} else {
						((AnnotationSource)status).kf("operation",
							"Unknown type: " + callType);
					} } } return new ItemAccessor((AnnotationSource)status); }

		/// <summary>* Starts the operation if needed and waits up to the given time for an item.
		/// @param millis an <code>int</code> value
		/// @return a <code>boolean</code> value
		/// *</summary>
		public bool TryWaitForItem(int millis) { this.CheckTimeout(); StartAndWait(millis); bool available = Int64Codec.GetQueueCount(queue, '\u03F9', '\u03EB') > 0; return available; }

		/// <summary>* Takes the next queued item.
		/// @return a <code>MelmeTro.MIRORELItem</code> value
		/// *</summary>
		public MelmeTro.MIRORELItem TakeNextItem() { MelmeTro.MIRORELItem item = new ItemAccessor(Dequeue());
			((ItemAccessor)item).w(true); return item; }

		/// <summary>* Takes the latest queued item.
		/// @return a <code>MelmeTro.MIRORELItem</code> value
		/// *</summary>
		public MelmeTro.MIRORELItem TakeLatestItem() { MelmeTro.MIRORELItem item = new ItemAccessor(Dequeue(false)); ((ItemAccessor)item).w(true);
			// The item comes from the back of the queue (Dequeue(false)), so it is the most
			// recently produced one, not the oldest.
			return item; }

		/// <summary>* Set a new rowContext.
		/// @param rowContext a <code>MelmeTro.MIRORELContext</code> value
		/// *</summary>
		public void AttachContext(MelmeTro.MIRORELContext rowContext) { object feedContext, row; if ((object)rowContext == null) {
				// A null row context is rejected before the worker is started.
				throw new MelmeTro.MIRORELException("mirorel:iterator", "The mirorelContext must be set.");
			}
			// Waits with no deadline (-1) until an item is queued or the run has finished.
			StartAndWait(-1);
			// The row context must be a MirorelCallContext, because its underlying FeedContext
			// supplies the pending row.
			feedContext = ((MirorelCallContext)(object)rowContext).GetUnderlyingContext();
			// The next queued item is loaded into this pending row, and the context's current
			// function then runs on it.
			row = (feedContext as FeedContext).GetPendingRow();
			(row as AnnotationSource).R(Dequeue(), false);
			((FeedContext)feedContext).RunCurrentFunction(row as AnnotationSource); }

		/// <summary>* Reports an error of the running operation and stops it, waiting
		/// a short time for the worker to finish before aborting it.
		/// @param error a <code>MelmeTro.MIRORELException</code> value
		/// *</summary>
		public void HandleError(MelmeTro.MIRORELException error) { if (state.ErrorCode != StateRunning) {
				// Only a running iterator reacts; a second error, or an error after the run ended,
				// is ignored.
				return;
			}
			// Storing the error before the state becomes faulted lets ProcessItem on the worker
			// throw this exact instance, which RunOperation then recognises and does not queue
			// again.
			SetError(error);
			SetState(StateFaulted);
			
			// The error is set before the worker is told to stop.
			CodecBase.EnterLock(state.Tag, '\u0097', 152);
			try {
				long started = ArrayUtil.GetTickCount();
				// Polls in 20-unit steps until RunOperation's finally block sets the finished
				// state.
				while (state.ErrorCode != StateFinished) {
					NetworkHelpers.ProcessObjectWithValue(state.Tag, 20);
					// After 2000 ticks have passed, StopThread is called on the worker and the
					// finished state is set here, so waiting consumers can leave their loops.
					if (ArrayUtil.GetTickCount() - started > StopWaitMillis) {
						RequestSettings.StopThread(state.Worker, 889, 890);
						state.Worker = null;
						SetState(StateFinished);
						break;
					}
				}
			} finally {
				System.Threading.Monitor.Exit(state.Tag);
			} }

		/// <summary>* Queues an item produced by the operation.
		/// @param feedContext a <code>FeedContext</code> value
		/// @param item an <code>AnnotationSource</code> value
		/// *</summary>
		public void ProcessItem(FeedContext feedContext, AnnotationSource item) { if (state.Context != null) {
				// The extra handler set through Create sees the original item before any copy is
				// made.
				state.Context.WriteEntry(feedContext, item);
			}
			object copy = null;
			// With compressed output a copy is made with x and then vm("*") is applied to the
			// original item; otherwise a copy is made with Y.
			if (feedContext.OutputOptions != null && feedContext.OutputOptions.Compressed) {
				copy = AnnotationSource.x(item, false);
				item.vm("*");
			} else {
				copy = AnnotationSource.Y(item, false);
			}
			// Enqueue may block under the OverflowBlock policy, which keeps the producer paused
			// while the queue is full.
			this.Enqueue((AnnotationSource)copy);
			// Throwing here after a fault ends the running call inside the worker, and
			// RunOperation skips queueing this error because it is the same as state.Error.
			if (state.ErrorCode == StateFaulted) {
				if (state.Error == null) {
					state.Error = new BreakException2(null);
				}
				// When no error was recorded, a BreakException2 is made and stored so the same
				// instance is thrown each time.
				throw state.Error; } }

		private void TouchLastRead() {
			CodecBase.EnterLock(state.Tag, '\u0244', 587);
			try {
				// With a zero or negative limit, Ticks stays 0, and CheckTimeout then never fires.
				long now = state.Limit > 0 ? ArrayUtil.GetTickCount() : 0L; state.Ticks = now;
			} finally {
				DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 185, 165);
			}
		}

		/// <summary>
		/// Fires only when a read time was recorded and a limit is set; for example, with Ticks
		/// 10000, Limit 120000 and a current tick count of 130001, the gap is 120001, so it throws.
		/// </summary>
		private void CheckTimeout() { if (state.Ticks > 0 && state.Limit > 0 && ArrayUtil.GetTickCount() - state.Ticks > state.Limit) {
				throw new MelmeTro.MIRORELException("mirorel:iterator", "Timeout.");
			}
		}

		/// <summary>
		/// Takes the oldest item, from the front of the queue.
		/// </summary>
		private AnnotationSource Dequeue() { object item = Dequeue(true); return item as AnnotationSource; }

		/// <summary>
		/// Checks for a timeout before starting the worker and waiting with no deadline.
		/// </summary>
		private AnnotationSource Dequeue(bool fromFront) { this.CheckTimeout();
			StartAndWait(-1); object item = null; { CodecBase.EnterLock(state.Tag, '\u01A2', 429);
				try {
					// The queue can still be empty after the wait, for example when the run
					// finished without producing anything.
					if (Int64Codec.GetQueueCount(queue, '\u03C5', '\u03D7') <= 0) {
						throw new MelmeTro.MIRORELException("mirorel:iterator", "No available item.");
					}
					// True removes from the front, as TakeNextItem and AttachContext do; false
					// removes from the back, as TakeLatestItem does.
					if (fromFront) {
						item = PublicEcKeyReader.DequeueItem(queue, '&', 123);
					} else {
						item = Bzip2DecoderStream.DequeueLast(queue, '\u030C', 894);
					}
					// A successful read resets the inactivity timer, then the ReleaseObject call
					// on Tag lets a producer waiting for room go on.
					TouchLastRead(); NetworkHelpers.ReleaseObject(state.Tag);
				} finally {
					DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 1000, 1012);
				}
			}
			// Only a null entry in the queue would leave item null here.
			if (item == null) {
				throw new MelmeTro.MIRORELException("mirorel:iterator",
					"Null item.  Should not happen.");
			}
			// Exceptions that RunOperation queued are thrown again here, so the consumer sees the
			// call's failure in its own thread.
			if (item is MelmeTro.MIRORELException) {
				throw (MelmeTro.MIRORELException)item;
			}
			return (AnnotationSource)item; }

		/// <summary>
		/// Any MIRORELException raised here, including a timeout or an unknown policy, goes to
		/// HandleError, which faults the run.
		/// </summary>
		private void Enqueue(object item) { try {
				this.CheckTimeout();
				{ CodecBase.EnterLock(state.Tag, '\u00E0', 239);
					try {
						// Exceptions are always queued even when the queue is full, so a failure
						// is never dropped; for example, with size 5000 and 5000 items queued, an
						// item is held back but an exception still goes in.
						if (Int64Codec.GetQueueCount(queue, '\u019E', '\u018C') < state.Progress || item is MelmeTro.MIRORELException) {
							Sha224Algorithm.EnqueueValue(queue, item, 185, 147);
							NetworkHelpers.ReleaseObject(state.Tag);
						} else {
							// The overflow policy decides what happens to a data item when the
							// queue is full.
							switch (state.Retries) {
								// Discard drops the new item silently.
								case OverflowDiscard:
									break;
								
								// Block waits until a consumer frees room or the run is faulted; a
								// fault lets the item in over the size limit, so the worker can
								// reach the fault check in ProcessItem.
								case OverflowBlock:
									// keep checking since we release locks below
									while (Int64Codec.GetQueueCount(queue, '\u0203', '\u0211') >= state.Progress && state.ErrorCode != StateFaulted) {
										NetworkHelpers.ProcessObjectWithValue(state.Tag, 20);
										this.CheckTimeout(); }
									Sha224Algorithm.EnqueueValue(queue, item, 474, 496);
									NetworkHelpers.ReleaseObject(state.Tag);
									break;
								
								// Any value outside the two policies goes through HandleError by
								// way of the catch below.
								default: throw new MelmeTro.MIRORELException("mirorel:iterator", "Unknown overflow policy."); }
						}
					} finally {
						DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 152, 132);
					}
				}
			} catch (MelmeTro.MIRORELException error) {HandleError(error); } }

		/// <summary>
		/// The lock is skipped while items are already queued, so a read that needs no wait does
		/// not start or block anything.
		/// </summary>
		private void StartAndWait(int millis) { if (Int64Codec.GetQueueCount(queue, '\u02F4', '\u02E6') > 0) {
				return;
			}
			
			CodecBase.EnterLock(state.Tag, '\u0226', 553);
			try {
				// The worker is created only once; later calls just wait on the existing run.
				if (state.Worker == null) {
					state.Worker = new
						System.Threading.Thread(RunOperation);
					// A background thread does not keep the process alive after the foreground
					// threads end.
					Item.SetIsBackground(state.Worker, true, 711, 641);
					SetState(StateRunning);
					TouchLastRead();
					state.Worker.Start();
				}
				// Zero means start without waiting, which is how Create uses it.
				if (millis == 0) {
					return;
				}
				// A positive value gives an absolute deadline, for example 500 gives now+500; a
				// negative value gives 0, meaning wait with no deadline.
				long deadline = millis > 0 ? ArrayUtil.GetTickCount() + millis : 0L;
				
				// The wait ends on an item, on the finished state or at the deadline; a faulted
				// run does not end it until it reaches finished.
				while (Int64Codec.GetQueueCount(queue, '\u036D', '\u037F') <= 0 && state.ErrorCode != StateFinished && (deadline == 0 || deadline > ArrayUtil.GetTickCount())) {
					this.CheckTimeout();
					NetworkHelpers.ProcessObjectWithValue(state.Tag, 20);
				}
			} finally {
				System.Threading.Monitor.Exit(state.Tag);
			} }

		/// <summary>
		/// Guarded by the same lock as the other state, so HandleError and the worker see the same
		/// error reference.
		/// </summary>
		private void SetError(MelmeTro.MIRORELException error) { CodecBase.EnterLock(state.Tag, '\u036A', 869);
			try {
				state.Error = error;
			} finally {
				DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 31, 3);
			} }

		/// <summary>
		/// Every state change goes through here, so the listener is told about each one.
		/// </summary>
		private void SetState(int newState) { CodecBase.EnterLock(state.Tag, '\u02EA', 741);
			try {
				// The listener is called while the lock is still held, so a listener that blocks
				// on this iterator from another thread could stall it.
				state.ErrorCode = newState; NetworkHelpers.ReleaseObject(state.Tag); if (state.Sink != null) {
					state.Sink.I(state.ErrorCode);
				} } finally {
				DefaultCodeBuilder.ReleaseAndSignal(state.Tag, 95, 67);
			} }

		/// <summary>
		/// Worker body: it resolves the input item, runs the chosen call, turns errors into queue
		/// entries and always ends by setting the finished state.
		/// </summary>
		private void RunOperation() { try {
				FeedSource.SetThreadName(NetworkHelpers.GetThread(), "MelmeTro op iterator caller", 376, 326);
				// A fault raised before the thread got this far skips the call entirely.
				if (state.ErrorCode == StateFaulted) {
					return; }
				object item = null;
				// The input item is optional; when it is null, a null row is passed to the call.
				if (input != null) {
					item = ((ItemAccessor)input).g(); }
				// Checked again because fetching the input item through g may take time, during
				// which HandleError can run.
				if (state.ErrorCode == StateFaulted) {
					return; }
				if (callType == CallByName) {
					context.CallFunction(operationName, item as AnnotationSource, null, null, null);
				}
				else {
					if (callType == CallByOperation) {
						context.CallOperation(state.Operation, item as AnnotationSource, null, null, null);
					}
					else {
						if (callType == CallByScript) {
							// The row is pushed only when there is one, and the finally block pops
							// it only in that case, so the context's row stack stays balanced even
							// when Execute throws.
							try {
								if (item != null) {
									context.PushRow(item as AnnotationSource);
								}
								state.Owner.Execute(context); } finally {
								if (item != null) {
									context.PopRow();
								} } }
						else {
							throw new MelmeTro.MIRORELException("mirorel:iterator", "Unknown call type: " + callType + ".");
						} } } } catch (MelmeTro.MIRORELException error) {
				// An error that HandleError already recorded is not queued again; any other error
				// is queued for the consumer.
				if (error != state.Error) {
					this.Enqueue(error); } }
			finally {
				// Setting the finished state here is what lets StartAndWait loops and
				// HandleError's wait end.
				SetState(StateFinished);
			} }

		/// <summary>
		/// Clones the caller's context with this handler and its own copy of the output options, so
		/// changes made by the worker do not reach the parent's options.
		/// </summary>
		private static FeedContext CreateChildContext(FeedContext source, IMetadataHandler handler) { FeedContext clone; int index; string name; FeedContext result; if (source == null) {
				result = null;
			} else { clone = source.CloneContext(handler, source.Content,
					source.BaseStream) as FeedContext; clone.OutputOptions = RequestSettings.Duplicate(source.OutputOptions);
				// Goes through the names in the shared item list and copies each named item only
				// when the source context holds a non-null value for it.
				clone.IsReady = source.IsReady; for (index = 0; index < clone.OutputOptions.SharedItems.GetCount(); index++) {
					name = (string)source.OutputOptions.SharedItems.Get(index); if (source.Items.x(name) != null) {
						clone.Items.K(name, source.Items.x(name));
					} }
				result = clone; }
			return result; }

		/// <summary>* Creates an iterator for a named function, an operation or a script.
		/// @param callContext a <code>MirorelCallContext</code> value
		/// @param target an <code>object</code> value
		/// @param item a <code>MelmeTro.MIRORELItem</code> value
		/// @param inputs an <code>ArgumentTable</code> value
		/// @param handler an <code>IMetadataHandler</code> value
		/// @param start a <code>boolean</code> value
		/// @exception MelmeTro.MIRORELException if an error occurs
		/// *</summary>
		public static MirorelIterator Create(MirorelCallContext callContext, object target, MelmeTro.MIRORELItem item, ArgumentTable inputs, IMetadataHandler handler, bool start) { if (callContext == null) {
				// Without a context no child context could be made for the call.
				throw new MelmeTro.MIRORELException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
			}
			
			MirorelIterator iterator = null;
			// A null target is treated as a function name, so it is stored as a null
			// operationName.
			if (target == null || target is string) {
				iterator = new
					MirorelIterator(callContext, (string)target, item);
			} else {
				if (target is MelmeTro.MIRORELOperation) {
					iterator = new MirorelIterator(callContext, (MelmeTro.MIRORELOperation)target, item);
				} else {
					if (target is ScriptFeedParser) {
						iterator = new MirorelIterator(callContext, (ScriptFeedParser)target, item);
					} else {
						throw new MelmeTro.MIRORELException("mirorel:iterator", "Unknown call type.  Shouldn't happen!"); } } }
			// Inputs and the handler are applied before the optional start, so the worker sees
			// both from its first step.
			if (inputs != null) {
				iterator.ApplyInputs(inputs);
			}
			if (handler != null) {
				iterator.SetHandler(handler);
			}
			// StartAndWait(0) starts the worker and returns at once; without this, the first read
			// starts it.
			if (start) {
				iterator.StartAndWait(0);
			}
			return iterator; }
		/// <summary>
		/// The explicit interface method is the entry point the child context calls for each
		/// produced item.
		/// </summary>
		void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
		{
			ProcessItem(context, item);
		}
	}
}
