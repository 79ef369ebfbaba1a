using System.Threading;

namespace Asn1Codec
{
    /// <summary>
    /// Holds one pending callback of a TCP client (ProxySocket) raised on another thread, and runs it
    /// on the client's worker thread under the client's lock. Each Queue method replaces any earlier
    /// pending callback; code 0 means nothing is pending.
    /// </summary>
    internal sealed class OperationQueue
    {
        private const int OpLog = 1;
        private const int OpText = 2;
        private const int OpCertificate = 3;
        private const int OpHandshake = 4;
        private const int OpAuthResult = 5;
        private const int OpConnected = 6;
        private const int OpClosed = 7;

        private readonly ProxySocket owner;
        private int code;
        private string text;
        private byte[] data;
        private string first;
        private string second;
        private string third;
        private bool[] accept;
        private OpmlException error;
        private object firstArgument;
        private object secondArgument;

        internal OperationQueue(ProxySocket owner)
        {
            this.owner = owner;
        }

        internal void QueueCancel(string text)
        {
            this.text = text;
            code = OpText;
        }

        internal void QueueWrite(byte[] data, string first, string second, string third, bool[] accept)
        {
            this.data = data;
            this.first = first;
            this.second = second;
            this.third = third;
            this.accept = accept;
            code = OpCertificate;
        }

        internal void QueueDetach(OpmlException error)
        {
            this.error = error;
            code = OpHandshake;
        }

        internal void QueueLookup(string text, OpmlException error)
        {
            this.text = text;
            this.error = error;
            code = OpLog;
        }

        internal void QueueDescribe(OpmlException error)
        {
            this.error = error;
            code = OpConnected;
        }

        internal void QueueDrop(OpmlException error)
        {
            this.error = error;
            code = OpClosed;
        }

        internal void QueueAttach(OpmlException error, object first, object second)
        {
            this.error = error;
            firstArgument = first;
            secondArgument = second;
            code = OpAuthResult;
        }

        internal void Execute()
        {
            object syncRoot = ((SessionBase)owner).GetSyncRoot();
            Monitor.Enter(syncRoot);
            try
            {
                int pending = code;
                // Cleared before the callback runs, so a callback that queues a new one keeps it.
                code = 0;
                switch (pending)
                {
                    case OpLog:
                        owner.LogEvent(text, error);
                        break;
                    case OpConnected:
                        owner.SetConnectionClosed(error);
                        break;
                    case OpClosed:
                        owner.OnRemoteClosed(error);
                        break;
                    case OpText:
                        owner.WriteBase(text);
                        break;
                    case OpCertificate:
                        owner.WriteBaseBinary(data, first, second, third, accept);
                        break;
                    case OpHandshake:
                        owner.OnSslHandshakeComplete(error);
                        break;
                    case OpAuthResult:
                        owner.OnSslAuthResult(error, firstArgument, secondArgument);
                        break;
                }
                // Wakes the thread waiting in PumpEvents.
                Monitor.PulseAll(syncRoot);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        internal bool IsIdle()
        {
            return code == 0;
        }
    }
}
