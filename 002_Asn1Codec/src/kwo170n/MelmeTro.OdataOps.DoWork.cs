/*
 * Subclass of RHM whose overrides each pass their arguments unchanged to a method on the RdL given
 * to the constructor, plus a static test on a Uri.
 */
using System;

namespace kwo170n {

	internal sealed class RHC : RHM {
		public RHC(RdL connection, System.Net.Sockets.Socket socket, object tag) : base(connection, socket, tag) {
			this.R = connection;
		}
		public override void bp(CodedException packet) {
			this.R.jP(packet);
		}
		public override void bn(CodedException packet) {
			this.R.jt(packet);
		}
		public override void Ys(byte[] data, bool flag) {
			this.R.Wi(data, flag);
		}
		public override void bo(CodedException packet) {
			this.R.jB(packet);
		}
		public override void hq() {
			this.R.TT();
		}
		public override void hG() {
			this.R.TF();
		}
		public override void Yh(int code, byte[] data) {
			this.R.Yt(code, data);
		}
		/// <summary>
		/// Returns either uri.IsFile, read in state 1, or true, set in state 9. The loop leaves
		/// only through state 4, and each next state comes from static table entries or from
		/// Shuffle.
		/// </summary>
		internal static bool G<E0>(E0 uri, int first, int second) where E0 : System.Uri {
			bool result = false;
			int attempts = 0;
			int seed = 0;
			int state = 0;
			while (true) {
				switch (state) {
				case 0:
					attempts = 0;
					state = Mj.Du[40] - 165;
					break;
				case 1:
					result = uri.IsFile;
					state = SaslPlainMechanism.S[49] - 43108;
					break;
				case 2:
					state = nYd.t[97] - 206;
					break;
				case 3:
					state = ((second ^ first) - 98 ^ attempts) == 0 ? SaslPlainMechanism.S[156] - 40858 : 9;
					break;
				case 4:
					return result;
				case 5:
					state = nYd.t[246] - nYd.t[116];
					break;
				case 6:
					state = Shuffle(seed);
					break;
				case 7:
					attempts++;
					seed = 1570;
					state = Shuffle(seed);
					break;
				case 9:
					result = true;
					state = nYd.t[246] - nYd.t[116];
					break;
				default:
					state = 0;
					break;
				}
			}
		}
		private static int Shuffle(int seed) {
			Mj.Du[241] = (byte)((uint)Mj.Du[241] * (uint)FYH.A[84] & 203u);
			// Also rewrites Mj.Du[241] on every call. For seed 1570, 1570 / 2 - 308 = 477, which
			// is not above 785, so the table path is taken; seed 0 gives -308 and takes the same
			// path.
			return 785 < seed / 2 - 308 ? 3 : execmodel.SourcePath.Q[18] - 206;
		}
	}
}
