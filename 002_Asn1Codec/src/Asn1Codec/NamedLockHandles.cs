/*
 * Builds a reader/writer protocol from four named synchronization objects that share one base
 * name, so processes opening the same name use the same objects. WriteMutex gates entry, ReadMutex
 * is held around each SlotSemaphore and DoneEvent step, WaitForWriter takes a SlotSemaphore slot,
 * and DoneEvent, created signaled, is what WaitForReaders waits on. If any object fails to be
 * created, every method returns at once without waiting. Timeouts surface as ApplicationException.
 */
using System;
using global::System.Threading;

namespace Asn1Codec
{
    internal sealed class NamedLockHandles
    {
        /// <summary>
        /// Used as both the initial and the maximum count of the semaphore, so every slot starts
        /// free.
        /// </summary>
        private static int mMaxNumberOfReaders = Int32.MaxValue;

        private bool vAvailable = false;
        private SqlQueryTable.SyncHandles mtargetObj = new SqlQueryTable.SyncHandles();

        /// <summary>
        /// The suffixes .writerlock, .waitreaders, .readercounterlock and .readercounter give each
        /// of the four objects its own name. A failure on any of them nulls all four and leaves
        /// vAvailable false.
        /// </summary>
        public NamedLockHandles(string mutexName)
        {
            try
            {
                this.mtargetObj.WriteMutex = new Mutex(false, mutexName + ".writerlock");
                this.mtargetObj.DoneEvent = new EventWaitHandle(true, EventResetMode.ManualReset, mutexName + ".waitreaders");
                this.mtargetObj.ReadMutex = new Mutex(false, mutexName + ".readercounterlock");
                this.mtargetObj.SlotSemaphore = new Semaphore(mMaxNumberOfReaders, mMaxNumberOfReaders, mutexName + ".readercounter");
                this.vAvailable = true;
            }
            catch
            {
                this.mtargetObj.WriteMutex = null;
                this.mtargetObj.DoneEvent = null;
                this.mtargetObj.ReadMutex = null;
                this.mtargetObj.SlotSemaphore = null;
                this.vAvailable = false;
            }
        }

        public void WaitForWriter(int waitMs)
        {
            if (!(this.vAvailable))
            {
                return;
            }

            // Wait until it is safe to enter and write a reader     
            MethodWaitHandleCall(this.mtargetObj.WriteMutex, waitMs);

            // Request unique access
            try
            {
                // ReadMutex is waited on with -1, the value of Timeout.Infinite, while the other
                // handles use the caller's waitMs.
                MethodWaitHandleCall(this.mtargetObj.ReadMutex, -1);
                try
                {
                    // If taking a slot times out, both finally blocks still run, so ReadMutex goes
                    // to EmptyContentCodec.M and WriteMutex is released.
                    MethodWaitHandleCall(this.mtargetObj.SlotSemaphore, waitMs);
                    EvdeFen.Functions.ASCII.d<EventWaitHandle>(this.mtargetObj.DoneEvent, '\u02AC', 744);
                }
                finally
                {
                    EmptyContentCodec.M<Mutex>(this.mtargetObj.ReadMutex, '8', '\u0012');
                }
            }
            finally
            {
                // Allow other threads to enter and read
                this.mtargetObj.WriteMutex.ReleaseMutex();
            }
        }

        public void ReleaseWriter()
        {
            int currentCount;
            if (!(this.vAvailable))
            {
                return;
            }

            // Request unique access
            MethodWaitHandleCall(this.mtargetObj.ReadMutex, -1);
            try
            {
                // Decrement the readers
                currentCount = IncludeCTag.c<Semaphore>(this.mtargetObj.SlotSemaphore, 559, '\u0257');
                if ((currentCount == (mMaxNumberOfReaders - 1)))
                {
                    DnsClient.WaitSignal<EventWaitHandle>(this.mtargetObj.DoneEvent, ';', 79);
                }
            }
            finally
            {
                this.mtargetObj.ReadMutex.ReleaseMutex();
            }
        }

        public void WaitForReaders(int waitMs)
        {
            if (!(this.vAvailable))
            {
                return;
            }

            // Request unique write access
            MethodWaitHandleCall(this.mtargetObj.WriteMutex, waitMs);
            // Wait until there are no readers
            try
            {
                // If the DoneEvent wait times out, the catch hands back WriteMutex before
                // rethrowing, so a failed call leaves nothing held.
                MethodWaitHandleCall(this.mtargetObj.DoneEvent, waitMs);
            }
            catch
            {
                this.mtargetObj.WriteMutex.ReleaseMutex();
                throw;
            }
        }

        public void ReleaseReaders()
        {
            if (!(this.vAvailable))
            {
                return;
            }

            EmptyContentCodec.M<Mutex>(this.mtargetObj.WriteMutex, '\u0253', '\u0279');
        }

        /// <summary>
        /// Any wait that reports false becomes an ApplicationException, so callers see a timeout
        /// only as an exception.
        /// </summary>
        private static void MethodWaitHandleCall(System.Threading.WaitHandle handle, int millis)
        {
            if (!PrivateKeyInfo.WaitForHandle<WaitHandle>(handle, millis, 473, 497))
            {
                throw new System.ApplicationException("This operation returned because the timeout period expired.");
            }
        }
    }
}
