using System.Security.Cryptography;
namespace kwo170n {
	internal sealed class BlockCipherEncryptor : Euv {
		private int blockSize;
		private JsonWriterState.q schedule;
		internal BlockCipherEncryptor(byte[] c, byte[] e, CipherMode f, PaddingMode h, int j)
			: base(e, j, j, f, h) {
			schedule = new JsonWriterState.q();
			K = new uint[120];
			blockSize = RES.K;
			schedule.A = 10;
			blockSize = j;
			// The round count comes from the schedule builder for this key and block size,
			// replacing the earlier default of 10.
			schedule.A = RES.m(c, j, K, new uint[120]);
			fun = true;
			fuo = true;
		}
		protected override void dq() {
			RES.r(fur, K, schedule.A, blockSize);
		}
	}
}
