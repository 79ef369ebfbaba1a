/*
 * Hands out indexes into a fixed array of busy flags and blocks callers until one is free. Acquire
 * marks the lowest free index busy, and Release clears one index while ReleaseAll clears all; both
 * wake any waiters. All instances share one static lock, so a release on any instance wakes the
 * waiters of every instance, and each waiter rechecks its own array.
 */
using System.Threading;

namespace SqlFunctions {
	sealed class ConcurrencySlots {
		bool[] slots = null;

		public ConcurrencySlots(int size) {
			// A size of zero leaves no slot ever free, so Acquire keeps waiting.
			this.slots = new bool[size];
		}

		public int Acquire() {
			int slot = -1;
			object lockObj;
			Monitor.Enter(lockObj = ConcurrencySlots.slotLock);
			try {
				bool hasFree = this.HasFreeSlot();
				while (!hasFree) {
					// Each wait lasts up to two minutes and is pulsed by Release and ReleaseAll.
					// It repeats until a slot is free.
					Monitor.Wait(ConcurrencySlots.slotLock, 120000);
					hasFree = this.HasFreeSlot();
				}
				// This runs under the lock right after HasFreeSlot succeeded, so it never returns
				// -1 here.
				slot = this.FindFreeSlot();
				this.slots[slot] = true;
			} finally {
				Monitor.Exit(lockObj);
			}
			return slot;
		}

		public void Release(int slot) {
			object lockObj;
			Monitor.Enter(lockObj = ConcurrencySlots.slotLock);
			try {
				// The index is wrapped by the array length: with five slots, Release(7) clears
				// slot 2.
				this.slots[slot % this.slots.Length] = false;
				Monitor.PulseAll(lockObj);
			} finally {
				Monitor.Exit(lockObj);
			}
		}

		public void ReleaseAll() {
			object lockObj;
			Monitor.Enter(lockObj = ConcurrencySlots.slotLock);
			try {
				for (int i = 0; i < this.slots.Length; i++) {
					this.slots[i] = false;
				}
				Monitor.PulseAll(lockObj);
			} finally {
				Monitor.Exit(lockObj);
			}
		}

		int FindFreeSlot() {
			int result = -1;
			for (int i = 0; i < this.slots.Length; i++) {
				bool used = this.slots[i];
				if (!used) {
					result = i;
					break;
				}
			}
			return result;
		}

		bool HasFreeSlot() {
			for (int i = 0; i < this.slots.Length; i++) {
				bool used = this.slots[i];
				if (!used) {
					return true;
				}
			}
			return false;
		}

		static object slotLock = new object();
	}
}
