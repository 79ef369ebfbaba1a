/*
 * Connection component that, while handling is enabled, turns incoming data into requests for its
 * owner. f with an address and port first stops it through u, then sets it up and picks a mode
 * from the owner's qf result.
 */
using System;
using Microsoft.VisualBasic;

namespace kwo170n {
	internal sealed class RTd : RHY {
		private bool handleRequests;

		public RTd(RTg owner, object context)
			: base(owner, context) {
			hak = null;
			handleRequests = false;
			hak = owner;
			WN(true);
			FG(ComponentCore.b);
		}

		public void f(bool enabled) {
			handleRequests = enabled;
		}

		public bool P() {
			bool enabled = handleRequests;
			return enabled;
		}

		public void f(string address, int port) {
			u();
			mq();
			@do(port);
			bool flag = TextByteUtil.ca(address);
			if (!flag)
				this.dn(address);
			this.O(true);
			this.jp(true);
			Fh(true);
			// When qf is true, an RSS built from four owner values goes to dW with mode 0;
			// otherwise dW gets null and the mode is 3.
			flag = !hak.qf();
			if (!flag) {
				Asn1Codec.KeyBase rdE = new RSS(hak.qC(), hak.qS(), hak.qv(), hak.qO());
				dW((object) rdE as RSS);
				this.YX(0);
			} else {
				dW(null);
				this.YX(3);
			}
		}

		public void u() {
			handleRequests = false;
			Fh(false);
			v(false, false);
			// Blocks until ml reports true, calling the owner's tK and then dI(20) on each pass.
			while (!ml()) {
				hak.tK();
				dI(20);
			}
			this.jp(false);
		}

		protected internal override void cn(string connectionId, byte[] data, bool last) {
			IComparable request;
			// Empty data, and any data arriving while handling is off, is dropped.
			bool flag = !handleRequests || !(data.Length > 0);
			if (!flag) {
				request = TextByteUtil.Hu(data);
				flag = !Fwa.K<string, string>((string) request, "GET ", 'Ȧ', 613);
				if (!flag) {
					request = TextByteUtil.Sk((string) request, 4, Ekp.x<string, string>((object) request as string, " ", 114, 73));
					hak.B(connectionId, (object) request as string);
				}
			}
		}

		protected internal override bool ss() {
			bool result = true;
			return result;
		}

		protected internal override void cp(string connectionId, int code, bool[] accept) {
			// Every connection is accepted.
			accept[0] = true;
		}
	}
}
