/*
 * Builds a lock shared between processes from four named kernel objects whose names start with
 * instanceName, so processes using one name share them. AcquireWriteLock and ReleaseReadLock take
 * and return one semaphore slot, which many holders can share. AcquireReadLock and
 * ReleaseWriteLock hold the writer mutex once no slot is out, allowing one holder. If creating the
 * objects fails, every method returns without doing anything.
 */
using System;
using System.Threading;

namespace Ciphers
{
   internal sealed class NamedRwLock
   {
      private static int MaxReaders = 2147483647;
      
      private bool initialized;
      
      private Mutex writerMutex;
      
      private EventWaitHandle waitReaders;
      
      private Mutex counterMutex;
      
      private Semaphore readerCounter;

      public NamedRwLock(string instanceName)
      {
         try
         {
            this.writerMutex = new Mutex(false, instanceName + ".writerlock");
            this.waitReaders = new EventWaitHandle(true, EventResetMode.ManualReset, instanceName + ".waitreaders");
            this.counterMutex = new Mutex(false, instanceName + ".readercounterlock");
            // Starts with all MaxReaders slots free; a count back at MaxReaders means no slot is
            // held.
            this.readerCounter = new Semaphore(NamedRwLock.MaxReaders, NamedRwLock.MaxReaders, instanceName + ".readercounter");
            this.initialized = true;
         }
         catch
         {
            this.writerMutex = null;
            this.waitReaders = null;
            this.counterMutex = null;
            this.readerCounter = null;
            this.initialized = false;
         }
      }

      public void AcquireWriteLock(int timeout)
      {
         if (!this.initialized)
         {
            return;
         }
         // Taking the writer mutex here makes new slot requests wait while the exclusive side
         // holds it.
         WaitForHandle(this.writerMutex, timeout);
         try
         {
            WaitForHandle(this.counterMutex, -1);
            try
            {
               WaitForHandle(this.readerCounter, timeout);
               // The event is cleared while any slot is out, so AcquireReadLock waits until it is
               // set again.
               this.waitReaders.Reset();
            }
            finally
            {
               this.counterMutex.ReleaseMutex();
            }
         }
         finally
         {
            this.writerMutex.ReleaseMutex();
         }
      }

      public void ReleaseReadLock()
      {
         if (!this.initialized)
         {
            return;
         }
         WaitForHandle(this.counterMutex, -1);
         try
         {
            // Release returns the count before releasing. With one holder it returns 2147483646,
            // which equals MaxReaders - 1, so the last slot is back and waiting exclusive callers
            // are woken.
            int num = this.readerCounter.Release();
            if (num == NamedRwLock.MaxReaders - 1)
            {
               this.waitReaders.Set();
            }
         }
         finally
         {
            this.counterMutex.ReleaseMutex();
         }
      }

      public void AcquireReadLock(int timeout)
      {
         if (!this.initialized)
         {
            return;
         }
         // The writer mutex stays held on return, blocking new slot requests until
         // ReleaseWriteLock.
         WaitForHandle(this.writerMutex, timeout);
         WaitForHandle(this.waitReaders, timeout);
      }

      public void ReleaseWriteLock()
      {
         if (!this.initialized)
         {
            return;
         }
         this.writerMutex.ReleaseMutex();
      }

      private static void WaitForHandle(WaitHandle handle, int timeout)
      {
         // A timeout of -1 waits indefinitely; any other timeout that expires throws.
         if (!handle.WaitOne(timeout))
         {
            throw new ApplicationException("This operation returned because the timeout period expired.");
         }
      }
   }
}
