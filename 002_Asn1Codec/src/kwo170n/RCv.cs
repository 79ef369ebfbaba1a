/*
 * Carries the state object and two completion flags of an asynchronous request through the
 * IAsyncResult interface. The constructor chain sets all three values, each overload adding one
 * more, and the explicit interface members forward to the public getters.
 */
namespace kwo170n {
    using System;
    using System.Threading;

    internal class RCv : IAsyncResult {
        internal object x;
        internal bool ihr;
        internal bool y;
        internal RCv(object b) {
            x = b;
        } // AsyncRequestResult

        internal RCv(object b, bool c) : this(b) {
            ihr = c;
        } // AsyncRequestResult

        internal RCv(object b, bool c, bool e) : this(b, c) {
            y = e;
        } // AsyncRequestResult

        public object r {
            get {
                return x;
            }
        }

        public bool C {
            get {
                return ihr;
            }
        }

        public bool Q {
            get {
                return y;
            }
        }

        /// <summary>
        /// No wait handle exists, so IsCompleted is the only way this object reports completion.
        /// </summary>
        public WaitHandle a {
            get {
                return null;
            }
        }

        object IAsyncResult.AsyncState {
            get {
                return r;
            }
        }

        bool IAsyncResult.IsCompleted {
            get {
                return C;
            }
        }

        bool IAsyncResult.CompletedSynchronously {
            get {
                return Q;
            }
        }

        WaitHandle IAsyncResult.AsyncWaitHandle {
            get {
                return a;
            }
        }
    } // AsyncRequestResult
} // kwo170n
