/*
 * Supplies empty virtual bodies for the communication event callbacks, so a subclass overrides
 * only the events it needs and ignores the rest.
 */
using System;
using System.Security.AccessControl;

namespace kwo170n
{
    internal abstract class CommEventHandler : ICommEventHandler
    {
        public virtual void OnLog(string message, int logLevel, string logType) { }
        public virtual void OnDirectoryEntry(string entry, string fileName, bool isDirectory, long fileSize, string fileTime) { }
        public virtual void OnEndTransfer(int direction) { }
        public virtual void OnConnected(int statusCode, string description) { }
        public virtual void OnDisconnected(int statusCode, string description) { }
        /// <summary>
        /// Because accept is an array, any element a handler writes is seen by the code that raised
        /// the event.
        /// </summary>
        public virtual void OnServerCertificate(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }
        public virtual void OnStatus(string message) { }
        public virtual void OnStartTransfer(int direction) { }
        public virtual void OnTransfer(int direction, long bytesTransferred, int percentDone, byte[] data) { }

        /// <summary>
        /// Only derived classes can call this, since the class is abstract.
        /// </summary>
        protected CommEventHandler() { }

        /// <summary>
        /// Auto layout lets the runtime reorder these fields, so the struct's memory layout cannot
        /// be relied on when passing it to native code.
        /// </summary>
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct TransferState
        {
            internal int Index;
            internal uint Mask;
            internal bool IsSet;
            internal bool IsDone;
        }
    }
}
