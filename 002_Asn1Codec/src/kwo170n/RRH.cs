using System.Security.Cryptography;
namespace kwo170n
{
	internal sealed class RRH : Euv
	{
		internal sealed class j
		{
			internal int[] K;
		}
		private da.R keySchedule;
		/// <summary>
		/// Tables fill 40 round-key words and a 1024-word lookup table from the key.
		/// </summary>
		internal RRH(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
		{
			this.keySchedule = new da.R();
			this.keySchedule.t = new uint[40];
			this.d = new uint[1024];
			RRT.P(key, this.keySchedule.t, this.d);
			this.fun = true;
			this.fuo = true;
		}
		protected override void dq()
		{
			RRT.a(this.fur, this.keySchedule.t, this.d);
		}
	}
}
