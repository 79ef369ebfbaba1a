using System.Security.Cryptography;
namespace kwo170n {
	internal sealed class KeystreamGenerator : RandomNumberGenerator {
		private Mk.K state;
		public KeystreamGenerator() {
			state = new Mk.K();
			state.b = new int[256];
			state.a = new int[2];
			state.a[0] = (state.a[1] = 0);
		}
		public void SetKey(byte[] b) {
			// Both stream indices restart at zero so rekeying always begins a fresh keystream.
			state.a[0] = (state.a[1] = 0);
			// With a null or empty key the permutation is left as it was, since the modulo below
			// would divide by zero.
			if (b == null || b.Length == 0) {
				return;
			}
			for (int i = 0; i < 256; i++) {
				state.b[i] = i;
			}
			int num = 0;
			int num2 = 0;
			for (int i = 0; i < 256; i++) {
				// The key repeats cyclically; a 16-byte key feeds byte i % 16 into each of the 256
				// swaps.
				num = (num + state.b[i] + b[i % b.Length]) & 0xFF;
				num2 = state.b[i];
				state.b[i] = state.b[num];
				state.b[num] = num2;
			}
		}
		public int[] GetState() {
			return state.b;
		}
		public override void GetBytes(byte[] b) {
			nCY.K<RandomNumberGenerator>(this, b, 11, 26);
		}
		public override void GetNonZeroBytes(byte[] b) {
			if (b == null || b.Length <= 0) {
				return;
			}
			// Indices are loaded from and saved back to state so consecutive calls continue one
			// unbroken keystream.
			int num = state.a[0];
			int num2 = state.a[1];
			int num3 = 0;
			int num4 = 0;
			while (num4 < b.Length) {
				num = (num + 1) & 0xFF;
				num2 = (num2 + state.b[num]) & 0xFF;
				num3 = state.b[num];
				state.b[num] = state.b[num2];
				state.b[num2] = num3;
				b[num4] = (byte)(state.b[(state.b[num] + state.b[num2]) & 0xFF] & 0xFF);
				num4++;
			}
			state.a[0] = num;
			state.a[1] = num2;
		}
	}
}
