/*
 * Accepts events from callers and hands them to a single EventDispatcher that runs on a background
 * thread. Both objects share one ObjectList, which is also the lock object. Enqueue adds under
 * that lock and starts a new thread whenever none is alive, because the dispatcher returns after
 * 20 empty polls. Errors while queueing are themselves raised as events named
 * EngineHost.appVersion.
 */
using System;
using System.Threading;

namespace SqlFunctions
{
	/// <summary>
	/// Class that handles script jobs.
	///
	/// Events are added to a queue and run on a background thread.
	/// </summary>

	internal sealed class EventQueue
	{
		public EngineHost Host = null;
        private EventDispatcher dispatcher = null;
        private ObjectList queue = null;
		/// <summary>
		/// Holds the last thread started on dispatcher.Run; it is replaced whenever that thread has
		/// finished.
		/// </summary>
		private Thread worker = null;

		public void Activate()
		{
            System.Threading.Monitor.Enter((System.Object)this.queue);
			try
			{
                // Setting Stopped makes the running loop exit. Nothing here sets it back to false,
                // so threads started by later Enqueue calls return at once.
                dispatcher.Stopped = true;
			}
			finally
			{
                System.Threading.Monitor.Exit((System.Object)this.queue);
			}
		}

		public EventQueue(EngineHost host)
		{
			this.Host = host;
			queue = new ObjectList();
			dispatcher = new EventDispatcher(host, queue);
		}

		public void Raise(System.String eventName, AttributeItem payload, EventSender sender)
		{
			// Shorthand for Enqueue with no details or options.
			this.Enqueue(eventName, payload, sender, null, null);
		}

		public void Enqueue(System.String eventName, AttributeItem payload, EventSender sender, AttributeItem details, AttributeItem options)
		{
            if (StringHelpers2.IsDisabled())
            {
                return;
            }

			try
			{
				// Events with a null or empty name, or with no host, are dropped without any
				// report.
				if (eventName == null || eventName.Length < 1 || this.Host == null)
				{
					return;
				}
				QueuedEvent queued = new QueuedEvent(eventName, payload, sender, details, options);

                System.Threading.Monitor.Enter((System.Object)this.queue);
				try
				{
                    queue.Add(queued);

                    // Checked and started under the same lock as the add, so two callers cannot
                    // both start a thread, and a freshly added event always has a live consumer.
                    if(worker == null || (!worker.IsAlive))
                    {
                        worker = new System.Threading.Thread(new ThreadStart(dispatcher.Run));
                        worker.Start();
                    }

                    LockHelper.W(queue);
				}
				finally
				{
                    System.Threading.Monitor.Exit((System.Object)this.queue);
				}
			}
            catch (System.Exception ex)
			{
				// The name check stops a failure while queueing an error event from recursing
				// through Raise.
				if (!Utilities.IsNullOrEmpty(EngineHost.appVersion) && !eventName.ToLower().Equals(EngineHost.appVersion.ToLower()))
				{
					AttributeItem errorDetails = new AttributeItem();
					errorDetails.ReplaceAttr("message", "Exception caused when trying to execute the event " + eventName + ".\n" + ErrorFormatter.k(ex));
					errorDetails.ReplaceAttr("script", eventName);
					errorDetails.ReplaceAttr("type", "error");
					errorDetails.ReplaceAttr("timestamp", ErrorLogger.Timestamp());
					Raise(EngineHost.appVersion, errorDetails, sender);
				}
			}
		}
	}
}
