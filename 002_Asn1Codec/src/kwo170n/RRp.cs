using System.Security.Cryptography;
namespace kwo170n
{
	internal sealed class RRp : EuH
	{
		private L.h tables;
		internal RRp(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
		{
			this.tables = new L.h();
			this.t = new uint[40];
			this.tables.t = new uint[1024];
			// Same schedule setup as RRH so both directions derive matching tables.
			RRT.P(key, this.t, this.tables.t);
			this.fun = true;
			this.fuo = true;
		}
		/// <summary>
		/// CFB and OFB decrypt with the forward cipher RRT.a; other modes use the inverse RRT.L.
		/// </summary>
		protected override void dG()
		{
			bool blockMode = base.fut != CipherMode.CFB && base.fut != CipherMode.OFB;
			if (!blockMode)
			{
				RRT.a(base.fur, this.t, this.tables.t);
			}
			else
			{
				RRT.L(base.fur, this.t, this.tables.t);
			}
		}
	}
}
