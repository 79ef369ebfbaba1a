/*
 * Runs queued events on a worker thread. Under a lock on the queue it shares with EventQueue, it
 * takes the oldest QueuedEvent off that queue. Then, outside the lock, it hands the event's name,
 * sender and RssItem-wrapped attribute sets to a request created by the host. When that call
 * throws, the failure becomes an error event named EngineHost.appVersion, which is added to the
 * same queue and later picked up by this same loop.
 */
using System;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// Routine to be run in a thread to solve event scripts
	/// </summary>
	internal sealed class EventDispatcher
	{
		private EngineHost host;
        /// <summary>
        /// The same ObjectList instance that EventQueue fills. It is also the monitor both classes
        /// lock on, so adds and removals never interleave.
        /// </summary>
        private ObjectList queue = null;
		/// <summary>
		/// Run reads this at the top of each pass, so setting it ends the loop after the event in
		/// progress.
		/// </summary>
		public bool Stopped = false;

		public EventDispatcher(EngineHost host, ObjectList queue)
		{
			this.host = host;
			this.queue = queue;
		}

		public void Run()
		{
			int retries = 0;

			// retries counts consecutive passes that found the queue empty. After 20 such passes
			// Run returns, and EventQueue starts a new thread on its next enqueue. Passes spent
			// waiting for settings do not count.
			while (!(Stopped) && retries < 20)
			{
				QueuedEvent queued = null;
				if (host.GetSettings() != null)
				{
                    System.Threading.Monitor.Enter((System.Object)this.queue);
					try
					{
                        if (queue.GetCount() > 0)
                        {
                            // Index 0 is the oldest entry, so events run in the order they were
                            // added.
                            queued = (QueuedEvent)queue.PeekAt(0);
                            queue.RemoveIndex(0);
                        }
                        else
                        {
                            retries++;
                            LockHelper.S(queue, 100);
                        }
                        LockHelper.W(queue);
					}
					finally
					{
                        System.Threading.Monitor.Exit((System.Object)this.queue);
					}

					// An empty poll leaves queued null, so control returns to the loop test, where
					// retries may end the thread.
					if (queued == null)
					{
						continue;
					}

					// A real event restarts the empty-poll count, so a busy queue keeps the thread
					// alive.
					retries = 0;

					try
					{
						// The event runs outside the lock, so producers can keep adding while a
						// slow script executes.
						ElementFactory request = host.CreateRequest(null, null, null);
						request.p(queued.EventName, queued.Payload == null ? null : new RssItem(queued.Payload), queued.Sender, queued.Details == null ? null : new RssItem(queued.Details), queued.Options == null ? null : new RssItem(queued.Options));
					}
					catch (System.Exception ex)
					{
						// An event named like appVersion (ignoring case) is itself an error
						// report. Not reporting its own failure keeps a failing error handler from
						// queueing errors without end.
						if (!Utilities.IsNullOrEmpty(EngineHost.appVersion) && !queued.EventName.ToLower().Equals(EngineHost.appVersion.ToLower()))
						{
							AttributeItem details = new AttributeItem();
							details.ReplaceAttr("message", "Exception caused when trying to execute the event " + queued.EventName + ".\n" + ErrorFormatter.k(ex));
							details.ReplaceAttr("script", queued.EventName);
							details.ReplaceAttr("type", "error");
							details.ReplaceAttr("timestamp", ErrorLogger.Timestamp());
							QueuedEvent errorEvent = new QueuedEvent(EngineHost.appVersion, details, null, null, null);

                            System.Threading.Monitor.Enter((System.Object)this.queue);
							try
							{
                                queue.Add(errorEvent);
                                LockHelper.W(queue);
							}
							finally
							{
                                System.Threading.Monitor.Exit((System.Object)this.queue);
							}
						}
					}
				}
				else
				{
					try
					{
						// Without settings no event is taken; the thread waits 500 ms and checks
						// again. Any exception from the sleep, such as an interrupt, ends Run.
						Thread.Sleep(500);
					}
					catch (System.Exception)
					{
						return;
					}
				}
			}
		}
	}
}
