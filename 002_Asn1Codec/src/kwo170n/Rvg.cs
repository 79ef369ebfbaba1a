using System;
using System.Data.SqlClient;

namespace kwo170n
{
	internal sealed class Rvg : IEcPublicKey, RRZ, RRu, RFB
	{
		public Rvg(RFM point, RFC parameters, string curveName)
		{
			this.keyData.A = point;
			this.keyData.e = parameters;
			this.curveName = curveName;
		}

		public RFM jb()
		{
			return this.keyData.A;
		}

		public string f()
		{
			return "IdEcPublicKey";
		}

		public string g()
		{
			return "";
		}

		/// <summary>
		/// The encoded point is padded to the size implied by the curve name.
		/// </summary>
		public byte[] jx()
		{
			int keySize = RSu.m(this.curveName);
			byte[] encoded = RSu.a(this.keyData.A.y().ys(), this.keyData.A.P().ys(), keySize);
			return new ROZ
			{
				e = this.curveName,
				f = encoded
			}.u();
		}

		public RFC jj()
		{
			return this.keyData.e;
		}

		internal static bool d<T0>(T0 uri, int key, int salt) where T0 : Uri
		{
			if ((key ^ salt) - 8 != 0)
			{
				return false;
			}
			wF.y[282] = (byte)(wF.y[282] & key & 202);
			return uri.IsAbsoluteUri;
		}

		private string curveName;

		private EZE.ahp keyData = new EZE.ahp();

		internal sealed class a
		{
			internal a()
			{
			}

			internal bool i;

			internal bool l;

			internal long j;

			internal byte[] C;

			internal bool k;
		}
	}
}
