using System;
using System.Threading;

namespace Asn1Codec
{
	/// <summary>
	/// Result of MessageSocket's replayed calls: the caller's state and the flags the socket sets when it completes them.
	/// </summary>
	internal class AsyncOperationResult : IAsyncResult
	{
		private object asyncState;
		internal bool SyncFlag;
		internal bool DoneFlag;

		internal AsyncOperationResult(object asyncState)
		{
			this.asyncState = asyncState;
		}

		public object AsyncState { get { return asyncState; } }
		public bool CompletedSynchronously { get { return SyncFlag; } }
		public bool IsCompleted { get { return DoneFlag; } }
		public WaitHandle AsyncWaitHandle { get { return new ManualResetEvent(DoneFlag); } }
	}
}
