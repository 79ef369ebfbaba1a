using System.Security.Cryptography;
namespace kwo170n
{
	internal sealed class RRd : Euv
	{
		private uint[] firstKeySchedule;
		internal static CipherMode M<T0>(T0 algorithm, short check1, int check2) where T0 : SymmetricAlgorithm
		{
			return algorithm.Mode;
		}
		/// <summary>
		/// With a 16-byte key the third schedule reuses the first, giving key1-key2-key1.
		/// </summary>
		internal RRd(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 8, 8, mode, padding)
		{
			this.firstKeySchedule = new uint[32];
			base.N = new uint[32];
			base.H = new uint[32];
			EZw.ce(key, 0, this.firstKeySchedule);
			EZw.ce(key, 8, base.N);
			bool twoKeys = key.Length != 24;
			if (!twoKeys)
			{
				base.H = new uint[32];
				EZw.ce(key, 16, base.H);
			}
			else
			{
				base.H = this.firstKeySchedule;
			}
			// Both flags are set only after all schedules exist.
			this.fun = true;
			this.fuo = true;
		}
		protected override void dq()
		{
			// Encryption runs the block through RRv.L using the three schedules in order.
			RRv.L(this.fur, this.firstKeySchedule, base.N, base.H);
		}
	}
}
