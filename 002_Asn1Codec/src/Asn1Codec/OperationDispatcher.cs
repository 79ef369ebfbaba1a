/*
 * Holds at most one pending operation for a TcpProxyControl. Each Begin method records an
 * operation code and its arguments, replacing any operation still pending. Execute later performs
 * the matching callback on the control while holding a lock on the control's bcs object. IsIdle
 * reports whether an operation is still waiting.
 */
using System;
using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class OperationDispatcher
    {
        private const int OpMessage = 2;
        private const int OpTransmit = 3;
        private const int OpReceive = 4;
        private const int OpClose = 5;
        private const int OpInvoke = 6;
        private const int OpOpen = 7;
        private const int OpDispose = 8;
        private MimeCodecException exception;
        private string address;
        private object firstArgument;
        private object secondArgument;
        private byte[] data;
        private string detail;
        /// <summary>
        /// A code of 0 means nothing is pending; the state also carries the control, the lock
        /// object and some operation arguments.
        /// </summary>
        private DatabaseConnection.ConnectionState2 state = new DatabaseConnection.ConnectionState2();

        internal OperationDispatcher(TcpProxyControl control)
        {
            state.Listener = control;
            state.Data = control.bcs;
        }

        internal void BeginReceive(MimeCodecException error)
        {
            state.Code = OpReceive;
            exception = error;
        }

        internal void BeginOpen(string target, MimeCodecException error)
        {
            state.Code = OpOpen;
            address = target;
            exception = error;
        }

        internal void BeginClose(MimeCodecException error)
        {
            state.Code = OpClose;
            exception = error;
        }

        /// <summary>
        /// Only this operation records a payload and flags; it leaves the stored exception
        /// untouched.
        /// </summary>
        internal void BeginTransmit(byte[] payload, string label, string text, string value, bool[] flags)
        {
            state.Code = OpTransmit;
            data = payload;
            state.Label = label;
            detail = text;
            state.Value = value;
            state.Mask = flags;
        }

        internal void BeginMessage(string message)
        {
            state.Code = OpMessage;
            state.Value = message;
        }

        internal void BeginInvoke(MimeCodecException error, object first, object second)
        {
            state.Code = OpInvoke;
            exception = error;
            firstArgument = first;
            secondArgument = second;
        }

        /// <summary>
        /// Clears both invoke arguments, so objects from an earlier invoke are no longer referenced
        /// here.
        /// </summary>
        internal void BeginDispose(MimeCodecException error)
        {
            state.Code = OpDispose;
            exception = error;
            firstArgument = null;
            secondArgument = null;
        }

        internal void Execute()
        {
            object syncRoot = state.Data;
            Monitor.Enter(syncRoot);
            try
            {
                int code = state.Code;
                // The code is cleared before the callback, so a Begin call made from inside the
                // callback stays pending afterwards instead of being wiped.
                state.Code = 0;
                // Codes route by number, not by name: OpReceive calls OnDisconnect, OpOpen calls
                // RaiseStatus and OpDispose calls OnSslHandshakeComplete; a code of 0 dispatches
                // nothing.
                switch (code)
                {
                    case OpMessage:
                        state.Listener.AddCookies(state.Value);
                        break;
                    case OpTransmit:
                        state.Listener.Authorize(data, state.Label, detail, state.Value, state.Mask);
                        break;
                    case OpInvoke:
                        state.Listener.OnSslShutdown(exception, firstArgument, secondArgument);
                        break;
                    case OpDispose:
                        state.Listener.OnSslHandshakeComplete(exception);
                        break;
                    case OpReceive:
                        state.Listener.OnDisconnect(exception);
                        break;
                    case OpOpen:
                        state.Listener.RaiseStatus(address, exception);
                        break;
                    case OpClose:
                        state.Listener.OnRemoteDisconnect(exception);
                        break;
                }
                // Runs after every dispatch, including when nothing was pending, and still under
                // the lock.
                ArrayCopyHelper.N(state.Data);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        internal bool IsIdle()
        {
            return state.Code == 0;
        }

    }
}
