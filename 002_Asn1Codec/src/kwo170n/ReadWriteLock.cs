/*
 * Offers one reader/writer API over two backends chosen at construction. CrossProcess routes calls
 * to a MultiProcessLock named by mutexName, and any other mode routes them to an in-process
 * ReaderWriterLock. Callers must pair each acquire with the matching release on the same backend.
 */
using System.Threading;

namespace kwo170n
{
	internal class ReadWriteLock
	{
		public ReadWriteLock() : this(0, null)
		{
		}

		public ReadWriteLock(int lockMode, string mutexName)
		{
			this.state = new nCF.w();
			this.state.r = new ReaderWriterLock();
			this.state.o = lockMode;
			// Only the value 1 selects the cross-process backend; any other integer behaves as
			// InProcess.
			if (this.state.o == ReadWriteLock.CrossProcess)
			{
				this.state.W = new MultiProcessLock(mutexName);
			}
			else
			{
				this.state.r = new ReaderWriterLock();
			}
		}

		public void AcquireReaderLock()
		{
			// The overloads without arguments wait up to 1000 ms. On either backend, an expired
			// timeout surfaces as an ApplicationException.
			this.AcquireReaderLock(1000);
		}

		public void AcquireReaderLock(int timeout)
		{
			if (this.state.o == ReadWriteLock.CrossProcess)
			{
				this.state.W.AcquireReaderLock(timeout);
			}
			else
			{
				this.state.r.AcquireReaderLock(timeout);
			}
		}

		public void ReleaseReaderLock()
		{
			if (this.state.o == ReadWriteLock.CrossProcess)
			{
				this.state.W.ReleaseReaderLock();
			}
			else
			{
				this.state.r.ReleaseReaderLock();
			}
		}

		public void AcquireWriterLock()
		{
			this.AcquireWriterLock(1000);
		}

		public void AcquireWriterLock(int timeout)
		{
			if (this.state.o == ReadWriteLock.CrossProcess)
			{
				this.state.W.AcquireWriterLock(timeout);
			}
			else
			{
				this.state.r.AcquireWriterLock(timeout);
			}
		}

		public void ReleaseWriterLock()
		{
			if (this.state.o == ReadWriteLock.CrossProcess)
			{
				this.state.W.ReleaseWriterLock();
			}
			else
			{
				this.state.r.ReleaseWriterLock();
			}
		}

		public ua GetError()
		{
			ua result = null;
			return result;
		}

		public const int InProcess = 0;

		public const int CrossProcess = 1;

		private nCF.w state;
	}
}
