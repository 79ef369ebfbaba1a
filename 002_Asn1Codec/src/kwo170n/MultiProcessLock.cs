/*
 * Implements a reader/writer lock shared between processes through named Mutex, Semaphore and
 * EventWaitHandle objects derived from one lock name. A reader passes briefly through the writer
 * mutex. Under the reader-counter mutex it takes a semaphore slot and clears the no-readers event,
 * and the last reader to leave sets the event again. A writer keeps the writer mutex, which holds
 * back new readers, and waits for that event.
 */
using System;
using System.Threading;

namespace kwo170n
{
	internal sealed class MultiProcessLock
	{
		public MultiProcessLock(string strLockName)
		{
			try
			{
				this.writerMutex = new Mutex(false, strLockName + ".writerlock");
				this.noReadersEvent = new EventWaitHandle(true, EventResetMode.ManualReset, strLockName + ".waitreaders");
				this.state.b = new Mutex(false, strLockName + ".readercounterlock");
				this.readerCounter = new Semaphore(MultiProcessLock.maxReaders, MultiProcessLock.maxReaders, strLockName + ".readercounter");
				this.state.a = true;
			}
			catch
			{
				this.writerMutex = null;
				this.noReadersEvent = null;
				this.state.b = null;
				this.readerCounter = null;
				this.state.a = false;
			}
		}

		public void AcquireReaderLock(int timeout)
		{
			if (this.state.a)
			{
				MultiProcessLock.Wait(this.writerMutex, timeout);
				try
				{
					MultiProcessLock.Wait(this.state.b, -1);
					try
					{
						MultiProcessLock.Wait(this.readerCounter, timeout);
						this.noReadersEvent.Reset();
					}
					finally
					{
						this.state.b.ReleaseMutex();
					}
				}
				finally
				{
					this.writerMutex.ReleaseMutex();
				}
			}
		}

		public void ReleaseReaderLock()
		{
			if (this.state.a)
			{
				MultiProcessLock.Wait(this.state.b, -1);
				try
				{
					int previousCount = this.readerCounter.Release();
					// Release returns the count before it increments. With maxReaders at
					// int.MaxValue, a previous count of int.MaxValue - 1 means the last reader has
					// left, so the event is set and writers can proceed.
					if (previousCount == MultiProcessLock.maxReaders - 1)
					{
						this.noReadersEvent.Set();
					}
				}
				finally
				{
					this.state.b.ReleaseMutex();
				}
			}
		}

		public void AcquireWriterLock(int timeout)
		{
			if (this.state.a)
			{
				MultiProcessLock.Wait(this.writerMutex, timeout);
				try
				{
					MultiProcessLock.Wait(this.noReadersEvent, timeout);
				}
				catch
				{
					// A writer that times out waiting for readers gives back the mutex so that it
					// does not keep blocking new readers.
					this.writerMutex.ReleaseMutex();
					throw;
				}
			}
		}

		public void ReleaseWriterLock()
		{
			if (this.state.a)
			{
				this.writerMutex.ReleaseMutex();
			}
		}

		private static void Wait(WaitHandle handle, int timeout)
		{
			if (!handle.WaitOne(timeout, false))
			{
				throw new ApplicationException("This operation returned because the timeout period expired.");
			}
		}

		private Mutex writerMutex;

		private Semaphore readerCounter;

		private EventWaitHandle noReadersEvent;

		private Rva.OwnedMutex state = new Rva.OwnedMutex();

		private static int maxReaders = int.MaxValue;
	}
}
