/*
 * Evicts expired tables from an owning nHR. v starts a timer that fires at once and then every
 * 15000 ms, and S disposes it so that v can start it again.
 */
using System;
using System.Threading;

namespace kwo170n {
	internal sealed class nHF {
		public nHF(nHR owner) {
			this.timer = new nuZ.YJ.x();
			this.timer.T = null;
			this.owner = owner;
		}

		public void v() {
			if (this.timer.T != null) {
				return;
			}
			this.timer.T = new Timer(new TimerCallback(this.OnTimer), null, 0, 15000);
		}

		private void RemoveExpired() {
			// Walks a fresh array of names from owner.Q() and drops each entry whose own timeout
			// has passed.
			foreach (IComparable table in this.owner.Q()) {
				nHg entry = this.owner.D((string)table);
				if (entry.y()) {
					this.owner.X((string)table);
				}
			}
		}

		public void S() {
			if (this.timer.T != null) {
				this.timer.T.Dispose();
			}
			this.timer.T = null;
		}

		private void OnTimer(object state) {
			this.RemoveExpired();
		}

		private const int Interval = 15000;

		private nHR owner;

		private nuZ.YJ.x timer;
	}
}
