/*
 * Implements IAsyncResult for an operation that completes exactly once. The constructor stores the
 * caller's state and callback and creates an unsignaled ManualResetEvent. Complete later marks the
 * result done and invokes the callback. UserAuthAsyncResult adds slots for a value or an
 * exception, and SetResult and SetError fill one of them before completing asynchronously.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Ciphers
{
	internal class AsyncOperationResult : IAsyncResult
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct PendingState
		{
			internal byte[] Buffer;

			internal string Name;

			internal bool Flag;
		}

		private bool completed;

		private object asyncState;

		internal object result;

		private RijndaelCipher.AsyncResultState state = new RijndaelCipher.AsyncResultState();

		public bool IsCompleted => completed;

		public WaitHandle AsyncWaitHandle => state.CompletionEvent;

		public object AsyncState => asyncState;

		public bool CompletedSynchronously => state.CompletedSynchronously;

		public AsyncOperationResult(object b, AsyncCallback g)
		{
			asyncState = b;
			state.Callback = g as AsyncCallback;
			state.CompletionEvent = new ManualResetEvent(initialState: false) as ManualResetEvent;
			state.CompletedSynchronously = false;
			completed = false;
		}

		public void Complete(bool b)
		{
			// A second call throws, so SetResult and SetError together can succeed only once per
			// instance.
			if (IsCompleted)
			{
				throw new InvalidOperationException("Result was already completed.");
			}
			completed = true;
			state.CompletedSynchronously = b;
			// A synchronous completion leaves the event unsignaled, and only an asynchronous one
			// passes it to CryptoConfigProvider.Signal.
			if (!state.CompletedSynchronously)
			{
				CryptoConfigProvider.Signal<EventWaitHandle>(state.CompletionEvent, 217, '\u0081');
			}
			// The callback runs last, after IsCompleted is already true, so it can read the
			// result.
			if (state.Callback != null)
			{
				state.Callback(this);
			}
		}

		public virtual void CloseWaitHandle()
		{
			// A still-pending event goes to MirorelAliasKeyword.TryWaitOne before being closed.
			if (!IsCompleted)
			{
				MirorelAliasKeyword.TryWaitOne<WaitHandle>(state.CompletionEvent, 677, 690);
			}
			state.CompletionEvent.Close();
		}
	}
	internal sealed class UserAuthAsyncResult : AsyncOperationResult
	{
		private ErrorHolder f;

		internal static char[] DelimiterChars;

		public object Result => result;

		public Exception Error => f.x;

		public UserAuthAsyncResult(object g, AsyncCallback i)
			: base(g, i)
		{
			f = new ErrorHolder();
			result = null;
		}

		public void SetResult(object g)
		{
			result = g;
			Complete(false);
		}

		public void SetError(Exception g)
		{
			// Clearing result keeps Result null whenever Error is set.
			result = null;
			f.x = g as Exception;
			Complete(false);
		}
	}
}
