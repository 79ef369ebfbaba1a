/*
 * Gives one locking interface over two backends chosen at construction. Mode 1 builds a
 * NamedRwLock shared across processes by name; any other mode, including the default 0, builds an
 * in-process ReaderWriterLock. Acquire must be paired with Release and EnterWrite with ExitWrite,
 * because each pair maps to matching calls on the chosen backend. The Default variants use a 1000
 * ms timeout.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using MelmeTro;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
   internal class LockGate
   {
      public const int ModeShared = 0;
      
      public const int ModeExclusive = 1;
      
      private int mode;
      
      private NamedRwLock namedLock;
      
      private ReaderWriterLock readerWriterLock;

      public LockGate() : this(0, null)
      {
      }

      public LockGate(int type, string name)
      {
         this.mode = type;
         // Only one of namedLock and readerWriterLock is ever set, and every method tests mode
         // again to pick it.
         if (this.mode == LockGate.ModeExclusive)
         {
            this.namedLock = new NamedRwLock(name);
            return;
         }
         this.readerWriterLock = new ReaderWriterLock();
      }

      public void AcquireDefault()
      {
         this.Acquire(1000);
      }

      /// <summary>
      /// In-process this takes the writer lock, so one holder at a time. By name it takes one
      /// semaphore slot, which many holders may share.
      /// </summary>
      public void Acquire(int timeout)
      {
         if (this.mode == LockGate.ModeExclusive)
         {
            this.namedLock.AcquireWriteLock(timeout);
            return;
         }
         this.readerWriterLock.AcquireWriterLock(timeout);
      }

      public void Release()
      {
         if (this.mode == LockGate.ModeExclusive)
         {
            this.namedLock.ReleaseReadLock();
            return;
         }
         this.readerWriterLock.ReleaseWriterLock();
      }

      public void EnterWriteDefault()
      {
         this.EnterWrite(1000);
      }

      /// <summary>
      /// In-process this takes a shared reader lock. By name it holds the writer mutex until every
      /// semaphore slot has been returned.
      /// </summary>
      public void EnterWrite(int timeout)
      {
         if (this.mode == LockGate.ModeExclusive)
         {
            this.namedLock.AcquireReadLock(timeout);
            return;
         }
         this.readerWriterLock.AcquireReaderLock(timeout);
      }

      public void ExitWrite()
      {
         if (this.mode == LockGate.ModeExclusive)
         {
            this.namedLock.ReleaseWriteLock();
            return;
         }
         this.readerWriterLock.ReleaseReaderLock();
      }

      /// <summary>
      /// Always returns null.
      /// </summary>
      public MIRORELException LastError()
      {
         Exception ex = null;
         return (MIRORELException)ex;
      }

      internal static void ResolveProxy<T0>(T0 driverName, ref string proxyName, ref int proxyPort, short code, char marker) where T0 : class
      {
         CFLib.GetMacProxy((string)(object)driverName, ref proxyName, ref proxyPort);
      }

      internal static string[] ReadValues<T0, T1>(T0 source, T1 name, char marker, short code) where T0 : NameValueCollection where T1 : class
      {
         return source.GetValues((string)(object)name);
      }

      internal sealed class LockState
      {
         internal int Depth;

         internal int Limit;

         internal int Total;
      }
   }
}
