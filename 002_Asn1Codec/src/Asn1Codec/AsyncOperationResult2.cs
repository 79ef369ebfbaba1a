/*
 * Holds the outcome of an asynchronous operation on top of AsyncResultBase: SetResult stores a
 * value, while SetException clears the value and stores an exception. Both then call
 * Complete(false), which signals waiters and runs the callback.
 */
using System;
using System.Data.Common;
using System.Security.Cryptography.X509Certificates;
using execmodel;

using EvdeFen.Functions;

namespace Asn1Codec
{
    internal sealed class AsyncOperationResult2 : AsyncResultBase
    {
        private object result = null;
        private Ciphers.ErrorHolder error = new Ciphers.ErrorHolder();

        public object Result
        {
            get
            {
                return result;
            }
        }

        public System.Exception Failure
        {
            get
            {
                return error.x;
            }
        }

        public AsyncOperationResult2(object asyncState, AsyncCallback callback) : base(asyncState, callback)
        {
        }

        public void SetResult(object value)
        {
            result = value;
            Complete(false);
        }

        /// <summary>
        /// A second call to SetResult or SetException still overwrites the stored fields before
        /// Complete throws InvalidOperationException.
        /// </summary>
        public void SetException(Exception exception)
        {
            result = null;
            error.x = exception;
            Complete(false);
        }
    }
}
