/*
 * Offers one reader/writer lock API over two backends chosen at construction. In ModeNamed, each
 * call goes to a NamedLockHandles built from the mutex name; otherwise the ReaderWriterLock held
 * in lockHolder is passed to helper calls. Mode is set only in the constructor, so every acquire
 * and its matching release reach the same backend. The parameterless acquire overloads wait 1000
 * ms.
 */
using MelmeTro;
using global::System.Threading;

namespace Asn1Codec
{
    public partial class HybridLock
    {
        internal static int[] reservedCounts;

        public const int ModeNone = 0;
        public const int ModeNamed = 1;

        private int mode;

        private NamedLockHandles namedLock;

        private MelmeTro.OdataOps.DeleteTable.LockHolder lockHolder;

        public HybridLock() : this(ModeNone, null)
        {
        }

        /// <summary>
        /// Any flag other than ModeNamed (1) selects the ReaderWriterLock backend. mutexName is
        /// read only in named mode, which is why the parameterless constructor can pass null.
        /// </summary>
        public HybridLock(int flag, string mutexName)
        {
            lockHolder = new MelmeTro.OdataOps.DeleteTable.LockHolder();

            lockHolder.RwLock = new ReaderWriterLock();
            mode = flag;
            if (mode == ModeNamed)
            {
                namedLock = new NamedLockHandles(mutexName);
            }
            else
            {
                lockHolder.RwLock = new ReaderWriterLock();
            }
        }

        public void AcquireWriteLock()
        {
            AcquireWriteLock(1000);
        }

        public void AcquireWriteLock(int waitMs)
        {
            // In named mode, a write acquire maps to WaitForWriter and its release to
            // ReleaseWriter. NamedLockHandles defines which handles each of these waits on.
            if (mode == ModeNamed)
            {
                namedLock.WaitForWriter(waitMs);
            }
            else
            {
                OutputStream2.M<ReaderWriterLock>(lockHolder.RwLock, waitMs, '\u0168', 270);
            }
        }

        public void ReleaseWriteLock()
        {
            if (mode == ModeNamed)
            {
                namedLock.ReleaseWriter();
            }
            else
            {
                EcCurve.u<ReaderWriterLock>(lockHolder.RwLock, 366, 331);
            }
        }

        public void AcquireReadLock()
        {
            AcquireReadLock(1000);
        }

        public void AcquireReadLock(int waitMs)
        {
            // In named mode, a read acquire maps to WaitForReaders and its release to
            // ReleaseReaders, which hold and later hand back WriteMutex.
            if (mode == ModeNamed)
            {
                namedLock.WaitForReaders(waitMs);
            }
            else
            {
                KeyInfoBuilder.y<ReaderWriterLock>(lockHolder.RwLock, waitMs, 437, '\u01F9');
            }
        }

        public void ReleaseReadLock()
        {
            if (mode == ModeNamed)
            {
                namedLock.ReleaseReaders();
            }
            else
            {
                EncryptorWide.O<ReaderWriterLock>(lockHolder.RwLock, '\u03F3', 999);
            }
        }

        /// <summary>
        /// Always returns null, because this class records no error.
        /// </summary>
        public MIRORELException GetError()
        {
            return null;
        }
    }
}
