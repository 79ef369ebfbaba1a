using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class SqlQueryTable
    {
        /// <summary>
        /// The named handles a NamedLockHandles lock is made of: the writer mutex, the reader
        /// counter mutex, the event set when no reader is left and the reader slot semaphore.
        /// </summary>
        internal sealed class SyncHandles
        {
            internal Mutex WriteMutex;
            internal EventWaitHandle DoneEvent;
            internal Mutex ReadMutex;
            internal Semaphore SlotSemaphore;
        }
    }
}
