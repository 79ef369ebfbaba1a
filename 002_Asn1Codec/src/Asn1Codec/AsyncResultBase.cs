/*
 * Implements IAsyncResult around a shared state object that holds the caller's async state, a
 * ManualResetEvent created unsignaled and the synchronous flag. Complete may run only once: it
 * marks the result done, records the flag, passes the event to DnsClient.WaitSignal when
 * completion was not synchronous, and then invokes the callback. CloseHandle passes the event to
 * AeadAlgorithm.WaitForSignal if the result is still incomplete, then closes it, so callers should
 * reach it only after they are done with AsyncWaitHandle.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using execmodel;

using EvdeFen.Functions;

namespace Asn1Codec
{
    internal class AsyncResultBase : IAsyncResult
    {
        private bool completed;
        private EncryptedContentInfo2.PendingResult state = new EncryptedContentInfo2.PendingResult();
        private AsyncCallback callback;

        public bool IsCompleted
        {
            get
            {
                return completed;
            }
        }

        public System.Threading.WaitHandle AsyncWaitHandle
        {
            get
            {
                object handle = state.WaitHandle;
                return (System.Threading.WaitHandle)handle;
            }
        }

        public object AsyncState
        {
            get
            {
                return state.resultValue;
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                bool value = state.isComplete;
                return value;
            }
        }

        /// <summary>
        /// Each instance starts incomplete and not synchronous, with its own event created here
        /// rather than on demand.
        /// </summary>
        public AsyncResultBase(object asyncState, AsyncCallback callback)
        {
            object value = asyncState;
            state.resultValue = value;
            this.callback = callback;
            System.Threading.EventWaitHandle handle = new System.Threading.ManualResetEvent(false);
            state.WaitHandle = handle as System.Threading.ManualResetEvent;
            bool synchronous = false;
            state.isComplete = synchronous;
            completed = false;
        }

        /// <summary>
        /// A second call throws InvalidOperationException, so the callback runs at most once per
        /// instance; because completed is set before the callback, IsCompleted already reads true
        /// inside it.
        /// </summary>
        public void Complete(bool synchronously)
        {
            if (IsCompleted)
            {
                throw new System.InvalidOperationException("Result was already completed.");
            }

            completed = true;
            bool value = synchronously;
            state.isComplete = value;

            if (!state.isComplete)
            {
                DnsClient.WaitSignal<System.Threading.EventWaitHandle>(state.WaitHandle, '͐', 804);
            }

            if (callback != null)
            {
                callback.Invoke(this);
            }
        }

        public virtual void CloseHandle()
        {
            bool done = IsCompleted;
            if (!done)
            {
                AeadAlgorithm.WaitForSignal<System.Threading.WaitHandle>(state.WaitHandle, '̈', 804);
            }

            state.WaitHandle.Close();
        }
    }
}
