/*
 * Stores a fill time and a timeout. y() checks expiry against the stored timeout and y(int)
 * against the given one; a timeout of -1 never expires.
 */
namespace kwo170n {
	internal class nHg {
		public nHg(int timeoutSeconds) {
			this.times.f = E.T();
			this.times.d = timeoutSeconds;
		}

		public bool y() {
			return this.times.d != -1 && E.T() - this.times.f > (long)(this.times.d * 1000);
		}

		public bool y(int timeoutSeconds) {
			return timeoutSeconds != -1 && E.T() - this.times.f > (long)(timeoutSeconds * 1000);
		}

		private npw.acf times = new npw.acf();
	}
}
