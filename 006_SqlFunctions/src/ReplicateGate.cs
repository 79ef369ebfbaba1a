/*
 * Provides a named gate shared across instances through a static table keyed by name. Report takes
 * the gate, passing at once when it is free and otherwise waiting on the entry's monitor up to the
 * timeout. Reset frees the gate and wakes one waiter.
 */
using System;
using System.Threading;
using System.Net.Sockets;
using System.Management;
using System.Security.Cryptography;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions {
internal sealed class ReplicateGate  : StatusSink {
   /// <summary>
   /// IsSignaled true means the gate is free. A new entry starts free, so its first Report passes
   /// without waiting.
   /// </summary>
   internal sealed class GateEntry {
      public object LockObject = new object();
      public bool IsSignaled = true;
   }
   private string name;

   public ReplicateGate(string key) : base() {
      name = key;
   }

   public override void Report(int timeout) {
      GateEntry entry;
      lock (SyncRoot) {
         if (Entries.ContainsKey(name)) {
            entry = Entries.Get(name);
         } else {
            entry = new GateEntry();
            Entries.Replace(name, entry);
         }
         lock (entry) {
            if (entry.IsSignaled) {
               entry.IsSignaled = false;
               return;
            }
         }
      }

      lock (entry) {
         try {
            // Monitor.Wait releases the entry lock while waiting and returns false on timeout. The
            // loop re-checks the flag because another caller may take the gate before this thread
            // reacquires the lock.
            while (!entry.IsSignaled) {
               if (!WaitFor(entry, timeout)) {
                  throw new ReplicateBusyException("Replicate is busy.");
               }
            }
            entry.IsSignaled = false;
         } catch (Exception) {
            throw new ReplicateBusyException("Replicate is busy.");
         }
      }
   }

   /// <summary>
   /// Reset does nothing for a key that has never been reported. Otherwise it marks the gate free
   /// and pulses one waiting thread.
   /// </summary>
   public override void Reset() {
      GateEntry entry;
      lock (SyncRoot) {
         string key = name;
         if (Entries.ContainsKey(key)) {
            entry = Entries.Get(name);
            lock (entry) {
               entry.IsSignaled = true;
               Signal(entry);
            }
         }
      }
   }

   private static readonly object SyncRoot = new object();
   private static readonly TypedHashtable<string, GateEntry> Entries = new TypedHashtable<string, GateEntry>();

   private static bool WaitFor(object target, int timeout) {
      return Monitor.Wait(target, timeout);
   }


   private static void Signal(object target) {
      Monitor.Pulse(target);
   }

}

}
