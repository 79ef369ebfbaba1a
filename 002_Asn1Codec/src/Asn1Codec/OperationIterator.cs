using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// An iterator of an op call in the background thread.
	/// </summary>
	internal sealed partial class OperationIterator : IResponseWriter
	{
		private const int DefaultQueueSize = 5000;

		/// <summary>
		/// 120000 ms is 2 minutes.
		/// </summary>
		private const int DefaultTimeout = 120000;

		/// <summary>
		/// It's the waiting time when the background thread exits.
		/// 
		/// It may be a few milliseconds after the state is set to 
		/// the finished state.
		/// </summary>
		private const int ExitWaitTime = 2000;

		public const int PolicyBlock = 0;

		public const int PolicyDiscard = 1;

		public const int CallNone = 0;

		public const int CallOperation = 1;

		public const int CallExec = 2;

		/// <summary>
		/// Finished.
		/// </summary>
		public const int StateFinished = 3;

		/// <summary>
		/// Not started.
		/// </summary>
		private const int StateNotStarted = 0;

		/// <summary>
		/// Already started.
		/// </summary>
		private const int StateRunning = 1;

		/// <summary>
		/// Stopping after an error.
		/// </summary>
		private const int StateStopping = 2;

		public const int NoTimeout = -1;

		public const int Unlimited = 0;

		/// <summary>
		/// The queue to store the fetched items.
		/// </summary>
		private Queue queue;

		/// <summary>
		/// The lock object.
		/// </summary>
		private readonly object syncRoot;

		/// <summary>
		/// The current status.
		/// </summary>
		private int state;

		/// <summary>
		/// The MIRORELException in the backgroud thread.
		/// </summary>
		private MIRORELException error;

		/// <summary>
		/// The script to execute.
		/// </summary>
		private ScriptDocument script;

		/// <summary>
		/// The timeout in milliseconds.
		/// </summary>
		private int timeout;

		/// <summary>
		/// The next data listener.
		/// </summary>
		private IResponseWriter nextWriter;

		/// <summary>
		/// The state listener.
		/// </summary>
		private CursorOptions stateListener;

		/// <summary>
		/// The settings of the call.
		/// </summary>
		private SignatureCalculator.OperationState operationState;

		/// <summary>
		/// Initialize an iterator with an SQL statement.
		/// </summary>
		private OperationIterator(OperationContext context, string statement, MIRORELItem input)
		{
			// StartIndex holds the call kind, Length the queue bound and Retries the overflow
			// policy.
			operationState = new SignatureCalculator.OperationState();
			queue = new Queue(DefaultQueueSize);
			operationState.Worker = null;
			syncRoot = new object();
			state = StateNotStarted;
			error = null;
			operationState.StartTicks = 0;
			operationState.Session = null;
			operationState.Label = null;
			operationState.Operation = null;
			script = null;
			operationState.Item = null;
			// The three constructors differ only in the call kind and its target, which select the
			// branch taken in Run and ToItem.
			operationState.StartIndex = CallNone;
			operationState.Length = DefaultQueueSize;
			operationState.Retries = PolicyBlock;
			timeout = DefaultTimeout;
			nextWriter = null;
			stateListener = null;

			// Clone the current request info of the context.
			operationState.Session = CloneSession(context.GetSource(), this);

			operationState.StartIndex = CallNone;

			// The SQL statement to execute.
			operationState.Label = statement;

			// The input item.
			operationState.Item = input;
		}

		/// <summary>
		/// Initialize an iterator with a tatget operation.
		/// </summary>
		private OperationIterator(OperationContext context, MIRORELOperation operation, MIRORELItem input)
		{
			operationState = new SignatureCalculator.OperationState();
			queue = new Queue(DefaultQueueSize);
			operationState.Worker = null;
			syncRoot = new object();
			state = StateNotStarted;
			error = null;
			operationState.StartTicks = 0;
			operationState.Session = null;
			operationState.Label = null;
			operationState.Operation = null;
			script = null;
			operationState.Item = null;
			operationState.StartIndex = CallNone;
			operationState.Length = DefaultQueueSize;
			operationState.Retries = PolicyBlock;
			timeout = DefaultTimeout;
			nextWriter = null;
			stateListener = null;

			// Clone the current request info of the context.
			operationState.Session = CloneSession(context.GetSource(), this);

			operationState.StartIndex = CallOperation;

			// The operation to execute.
			operationState.Operation = operation;

			// The input item.
			operationState.Item = input;
		}

		/// <summary>
		/// Initialize an iterator with a script.
		/// </summary>
		private OperationIterator(OperationContext context, ScriptDocument document, MIRORELItem input)
		{
			operationState = new SignatureCalculator.OperationState();
			queue = new Queue(DefaultQueueSize);
			operationState.Worker = null;
			syncRoot = new object();
			state = StateNotStarted;
			error = null;
			operationState.StartTicks = 0;
			operationState.Session = null;
			operationState.Label = null;
			operationState.Operation = null;
			script = null;
			operationState.Item = null;
			operationState.StartIndex = CallNone;
			operationState.Length = DefaultQueueSize;
			operationState.Retries = PolicyBlock;
			timeout = DefaultTimeout;
			nextWriter = null;
			stateListener = null;

			// Clone the current request info of the context.
			operationState.Session = CloneSession(context.GetSource(), this);

			operationState.StartIndex = CallExec;

			// The script to execute.
			script = document;
			operationState.Item = input;
		}

		/// <summary>
		/// Copy the input parameters into the session.
		/// </summary>
		private void SetInputParameters(ObjectHashtable parameters)
		{
			if (parameters != null)
			{
				MirorelRequestHandler.CopyInputParams(operationState.Session, parameters);
			}
		}

		/// <summary>
		/// Set an event listener for the output.
		/// </summary>
		private void SetNextWriter(IResponseWriter writer)
		{
			nextWriter = writer;
		}

		/// <summary>
		/// Get the size of queue for storing the fetched items.
		/// </summary>
		public int ReadQueueSize()
		{
			int size;

			// To have a consistent status.
			lock (syncRoot)
			{
				size = operationState.Length;
			}
			return size;
		}

		/// <summary>
		/// Specify the size of the queue.
		/// </summary>
		public void SetQueueSize(int size)
		{
			if (size <= 0)
			{
				throw new MIRORELException("mirorel:iterator", "Invalid queue size.");
			}

			if (operationState.Length != size)
			{

				// To have a consistent status.
				lock (syncRoot)
				{
					operationState.Length = size;

					// Notify threads waiting on it.
					Monitor.PulseAll(syncRoot);
				}
			}
		}

		/// <summary>
		/// Get the overflow policy.
		/// </summary>
		public int ReadOverflowPolicy()
		{

			int policy;

			// To keep a consistent view of all of the internal data.
			lock (syncRoot)
			{
				policy = operationState.Retries;
			}
			return policy;
		}

		/// <summary>
		/// Specify the overflow policy.
		/// </summary>
		public void SetOverflowPolicy(int policy)
		{
			if (policy != PolicyBlock && policy != PolicyDiscard)
			{
				throw new MIRORELException("mirorel:iterator", "Unknown overflow policy.");
			}

			if (operationState.Retries != policy)
			{

				// To keep a consistent view of all of the internal data.
				lock (syncRoot)
				{
					operationState.Retries = policy;

					// Notify threads waiting on it.
					Monitor.PulseAll(syncRoot);
				}
			}
		}

		/// <summary>
		/// The request time out in seconds.
		/// </summary>
		public int ReadTimeoutSeconds()
		{
			int seconds;

			// To have a consistent status.
			lock (syncRoot)
			{
				// Integer division drops the remainder, so a timeout of 1500 ms reads back as 1
				// second and the default 120000 ms reads as 120.
				seconds = timeout / 1000;
			}
			return seconds;
		}

		/// <summary>
		/// The request time out in seconds.
		/// </summary>
		public void SetTimeoutSeconds(int seconds)
		{
			if (timeout != seconds)
			{

				// To have a consistent status.
				lock (syncRoot)
				{
					timeout = seconds * 1000;
				}
			}
		}

		/// <summary>
		/// Whether the iterator is completed in the background thread
		/// and all of the queued items are read.
		/// </summary>
		public bool IsFinished()
		{
			// The state is checked together with the count: a finished worker may still have
			// records queued that the caller has not read.
			bool finished = (state == StateFinished) && (queue.Count <= 0);
			return finished;
		}

		/// <summary>
		/// Set a state listener.
		/// </summary>
		public void SetStateListener(CursorOptions listener)
		{
			stateListener = listener;
		}

		/// <summary>
		/// Return the state of the iterator.
		/// </summary>
		public MIRORELItem ToItem()
		{

			FeedElement node = operationState.Session.CreateItem();

			node.An("state", "" + state);
			node.An("isrunning", (state == StateRunning) ? "True" : "False");
			node.An("isfinished", (IsFinished()) ? "True" : "False");
			node.An("timeout", "" + timeout);
			node.An("overflowpolicy", "" + operationState.Retries);
			node.An("sizeofqueue", "" + operationState.Length);
			node.An("lastreadtime", "" + operationState.StartTicks);
			node.An("countofqueue", "" + queue.Count);
			if (operationState.StartIndex == CallNone)
			{
				node.An("operation", operationState.Label);
			}
			else if (operationState.StartIndex == CallOperation)
			{
				node.An("operation", Convert.ToString(operationState.Operation));
			}
			else if (operationState.StartIndex == CallExec)
			{
				node.An("operation", "MIRORELFileExec");
			}
			else
			{
				node.An("operation", "Unknown type: " + operationState.StartIndex);
			}
			return new AttributeItem(node);
		}

		/// <summary>
		/// Wait for the results to be ready if there are no available results.
		/// </summary>
		/// <param name="waitTime">The timeout in milliseconds.</param>
		public bool TryWaitForItem(int waitTime)
		{

			// Check whether it is timeouted.
			CheckTimeout();
			WaitForItem(waitTime);
			return queue.Count > 0;
		}

		/// <summary>
		/// Get the next element in the stream and remove it.
		/// </summary>
		/// <returns>the current object for iteration (not null).</returns>
		public MIRORELItem TakeItem()
		{

			AttributeItem item = new AttributeItem(TakeNode());
			item.SetWritable(true);

			return item as MIRORELItem;
		}

		/// <summary>
		/// Get the next element in the stream but not remove it.
		/// </summary>
		/// <returns>the current object next for iteration.</returns>
		public MIRORELItem TakeItemCopy()
		{

			MIRORELItem item = new AttributeItem(NextNode(false));
			((AttributeItem)item).SetWritable(true);

			return item;
		}

		/// <summary>
		/// Pass the next element to the current source of the specfied context.
		/// </summary>
		public void AttachContext(MIRORELContext context)
		{
			if (context == null)
			{
				throw new MIRORELException("mirorel:iterator", "The mirorelContext must be set.");
			}
			// Blocks with no deadline until a record is available or the worker finishes. TakeNode
			// then throws if nothing was queued.
			WaitForItem(-1);

			RequestContext source = ((OperationContext)context).GetSource();
			FeedElement current = source.PeekSource();
			// The next record is merged into the node the context's source currently holds, and
			// the source is then notified of it.
			current.U(TakeNode(), false);
			source.NotifyOperation(current);
		}

		/// <summary>
		/// Set an exception occurring in the underlying code.
		/// </summary>
		/// <param name="exception">the exception from the underlying execution thread to the user code.</param>
		public void HandleError(MIRORELException exception)
		{

			// Nothing to do if no worker thread is running.
			if (state != StateRunning)
			{
				return;
			}
			SetError(exception);
			SetState(StateStopping);

			// The worker thread cannot wait for its own exit; Dispatch rethrows the error.
			if (Thread.CurrentThread == operationState.Worker)
			{
				return;
			}

			// Wait until the underlying finish or wait 2000 ms
			long start;
			lock (syncRoot)
			{
				start = Clock.F();
				while (state != StateFinished)
				{
					Monitor.Wait(syncRoot, 20);
					if (Clock.F() - start > ExitWaitTime)
					{

						// Directly set its state to be FINISHED.
						operationState.Worker.Abort();
						operationState.Worker = null;
						SetState(StateFinished);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Implementation on the record listener.
		/// </summary>
		/// <param name="context">the resource object.</param>
		/// <param name="node">the data.</param>
		public void WriteEntry(RequestContext context, FeedElement node)
		{

			// Send the events to other listeners in the chain.
			if (nextWriter != null)
			{
				nextWriter.WriteEntry(context, node);
			}
			object copy = null;

			// With a projected output (output.t) the record is copied one way and its attributes
			// are then cleared from the source node. Otherwise it is copied the other way and the
			// source node is left unchanged.
			if (context.output != null && context.output.t)
			{
				copy = FeedElement.x(node, false);
				node.ys("*");
			}
			else
			{
				copy = FeedElement.a(node, false);
			}

			// Put the copy into the queue.
			Enqueue((FeedElement)copy);

			// Notify the caller with the exception when the iterator is stopping.
			if (state == StateStopping)
			{
				if (error == null)
				{
					error = new BreakOutsideLoopException(null);
				}
				throw error;
			}
		}

		/// <summary>
		/// Set the last read time.
		/// This is mainly to avoid the timeout.
		/// </summary>
		private void Touch()
		{

			// To have a consistent status.
			lock (syncRoot)
			{
				// A timeout of zero or less stores 0 here, and CheckTimeout skips any last read
				// time of 0, so such a timeout never fires.
				operationState.StartTicks = (timeout > 0) ? Clock.F() : 0;
			}
		}

		/// <summary>
		/// Checks whether the timeout has expired.
		/// </summary>
		private void CheckTimeout()
		{
			// The timeout is measured from the last read or the start of the worker, not from
			// creation. Before the worker starts the last read time is 0, so no timeout can fire.
			if (operationState.StartTicks > 0 && (timeout > 0) && ((Clock.F() - operationState.StartTicks) > timeout))
			{
				throw new MIRORELException("mirorel:iterator", "Timeout.");
			}
		}

		/// <summary>
		/// The next element and remove it from the queue.
		/// </summary>
		/// <returns>the current object next for iteration.</returns>
		private FeedElement TakeNode()
		{
			return this.NextNode(true);
		}

		/// <summary>
		/// Get the next record or the current record from the queue.
		/// </summary>
		/// <param name="remove">true to remove or false not.</param>
		/// <returns>the current object next for iteration.</returns>
		private FeedElement NextNode(bool remove)
		{

			// Check whether it is timeouted.
			CheckTimeout();

			// Wait until there are any data available.
			WaitForItem(-1);

			object next = null;
			lock (syncRoot)
			{
				// An empty queue after the wait means the worker finished without producing
				// anything more.
				if (queue.Count <= 0)
				{
					throw new MIRORELException("mirorel:iterator", "No available item.");
				}
				if (remove)
				{
					next = queue.Dequeue();
				}
				else
				{
					next = queue.Peek();
				}

				// Update the last read time for the iterator.
				Touch();

				// Notify threads waiting on it.
				Monitor.PulseAll(syncRoot);
			}
			if (next == null)
			{
				throw new MIRORELException("mirorel:iterator", "Null item.  Should not happen.");
			}

			// Exception-handling code.
			if (next is MIRORELException)
			{
				throw (MIRORELException)next;
			}

			return (FeedElement)next;
		}

		/// <summary>
		/// Add a value to the queue according to the overflow policy.
		/// </summary>
		private void Enqueue(object value)
		{
			try
			{

				// Check whether it is timeouted.
				CheckTimeout();

				lock (syncRoot)
				{

					// If there is some space, put the item into the queue directly.
					// Also put the element directly if it is an exception.
					if (queue.Count < operationState.Length || (value is MIRORELException))
					{
						queue.Enqueue(value);

						// Notify threads waiting on it.
						Monitor.PulseAll(syncRoot);
					}
					else
					{
						// With PolicyBlock the full-queue case falls through and the value is not
						// queued. With PolicyDiscard the producer waits in 20 ms steps until space
						// frees up or the iterator is stopping.
						switch (operationState.Retries)
						{
							case PolicyBlock:
								break;
							case PolicyDiscard:

								// Wait until there is some space in the queue.
								while (queue.Count >= operationState.Length && state != StateStopping)
								{
									Monitor.Wait(syncRoot, 20);

									// Throw exception if it is still blocked.
									CheckTimeout();
								}
								queue.Enqueue(value);

								// Notify threads waiting on it.
								Monitor.PulseAll(syncRoot);
								break;
							default:
								throw new MIRORELException("mirorel:iterator", "Unknown overflow policy.");
						}
					}
				}
			}
			catch (MIRORELException ex)
			{
				HandleError(ex);
			}
		}

		/// <summary>
		/// Wait an available response or timeout.
		/// </summary>
		/// <param name="waitTime">The timeout in milliseconds.</param>
		private void WaitForItem(int waitTime)
		{
			long deadline;
			// Returns without starting the worker when items are already queued. The first call on
			// an empty queue starts it.
			if (queue.Count > 0)
			{
				return;
			}

			lock (syncRoot)
			{

				// If the thread is not started, start the thread.
				if (operationState.Worker == null)
				{
					operationState.Worker = new Thread(new ThreadStart(Run));
					operationState.Worker.IsBackground = true;
					SetState(StateRunning);
					Touch();
					operationState.Worker.Start();
				}

				// A wait time of 0 only starts the worker, which Create uses for an immediate
				// start. A negative value waits with no deadline, and a positive value waits at
				// most that many milliseconds.
				if (waitTime == 0)
				{
					return;
				}
				else if (waitTime > 0)
				{
					deadline = Clock.F() + waitTime;
				}
				else
				{
					deadline = 0;
				}
				// The loop ends when an item arrives, the worker finishes or the deadline passes.
				// The timeout check inside it throws while the caller is still waiting.
				while (queue.Count <= 0 && state != StateFinished && (deadline == 0 || (deadline > Clock.F())))
				{
					CheckTimeout();
					Monitor.Wait(syncRoot, 20);
				}
			}
		}

		/// <summary>
		/// Set the exception.
		/// </summary>
		/// <param name="exception">MIRORELException from the execution thread.</param>
		private void SetError(MIRORELException exception)
		{
			lock (syncRoot)
			{
				error = exception;
			}
		}

		/// <summary>
		/// Change the state and notify the waiting threads and the state listener.
		/// </summary>
		/// <param name="newState">the new value.</param>
		private void SetState(int newState)
		{
			lock (syncRoot)
			{
				state = newState;
				Monitor.PulseAll(syncRoot);
				if (stateListener != null)
				{
					stateListener.SetPosition(state);
				}
			}
		}

		/// <summary>
		/// Execute the call in the background thread.
		/// </summary>
		private void Run()
		{
			try
			{
				try
				{
					Thread.CurrentThread.Name = "MelmeTro op iterator caller";

					// If the iterator is stopping, directly return.
					if (state == StateStopping)
					{
						return;
					}

					// Get the underlying node of the input item.
					FeedElement input = null;
					if (operationState.Item != null)
					{
						input = ((AttributeItem)operationState.Item).GetNode();
					}

					if (state == StateStopping)
					{
						return;
					}

					// Invoking the op with the specified parameters.
					if (operationState.StartIndex == CallNone)
					{
						operationState.Session.RunOperation(operationState.Label, input, null, null, null);
					}
					else if (operationState.StartIndex == CallOperation)
					{
						operationState.Session.ExecuteOperation(operationState.Operation, input, null, null, null);
					}
					else if (operationState.StartIndex == CallExec)
					{
						try
						{

							// Configure the input parameters.
							if (input != null)
							{
								operationState.Session.PushInput(input);
							}

							// Execute the script.
							script.ExecMIROREL(operationState.Session);
						}
						finally
						{
							// The pop pairs with the push above, and the finally keeps the session
							// stack balanced even if the script throws.
							if (input != null)
							{
								operationState.Session.PopResultItem();
							}
						}
					}
					else
					{
						throw new MIRORELException("mirorel:iterator", "Unknown call type: " + operationState.StartIndex + ".");
					}
				}
				catch (MIRORELException ex)
				{

					// Prevent overriding the exception thrown by users.
					if (!Equals(ex, error))
					{
						Enqueue(ex);
					}
				}
			}
			finally
			{
				SetState(StateFinished);
			}
		}

		/// <summary>
		/// Returns null for a null context. The clone writes to the given writer, which is this
		/// iterator, so every record goes through Dispatch.
		/// </summary>
		private static RequestContext CloneSession(RequestContext context, IResponseWriter writer)
		{
			if (context == null)
			{
				return null;
			}

			// It will clone a new request context.
			RequestContext copy = context.CloneContext(writer, context.source, context.inputBuffer);

			// It will clone the session options to the new context.
			copy.output = SessionOptions.Clone(context.output);
			copy.isClosed = context.isClosed;

			// Clone the configured parameters.
			for (int index = 0; index < copy.output.Payload.GetCount(); index++)
			{
				string name = (string)context.output.Payload.ReadAt(index);
				if (context.itemTable.Get(name) != null)
				{
					copy.itemTable.Put(name, context.itemTable.Get(name));
				}
			}
			return copy;
		}

		public static OperationIterator Create(OperationContext context, object call, MIRORELItem input, ObjectHashtable parameters, IResponseWriter writer, bool immediate)
		{
			if (context == null)
			{
				throw new MIRORELException("mirorel:iterator", "The context must be set.  Shouldn't happen!");
			}

			// The SQL statement to execute when the input is a string.
			OperationIterator iterator;
			// A null call is treated as a statement call with a null statement.
			if (call == null || call is string)
			{
				iterator = new OperationIterator(context, (string)call, input);
			}
			else if (call is MIRORELOperation)
			{
				iterator = new OperationIterator(context, (MIRORELOperation)call, input);
			}
			else if (call is ScriptDocument)
			{
				iterator = new OperationIterator(context, (ScriptDocument)call, input);
			}
			else
			{

				// It should not be reached.
				throw new MIRORELException("mirorel:iterator", "Unknown call type.  Shouldn't happen!");
			}
			if (parameters != null)
			{
				iterator.SetInputParameters(parameters);
			}
			if (writer != null)
			{
				iterator.SetNextWriter(writer);
			}

			// Start the call immediately.
			if (immediate)
			{
				iterator.WaitForItem(0);
			}
			return iterator;
		}
	}
}
