using System.Data.SqlClient;

namespace kwo170n
{
	internal sealed class Rvd : RFX, RFk, RRu, RFB
	{
		public Rvd(Asn1Codec.BigNumber privateValue, RFC parameters, string curveName)
		{
			this.t = privateValue;
			this.keyInfo.h = parameters;
			this.keyInfo.O = curveName;
		}

		public Asn1Codec.BigNumber js()
		{
			return this.t;
		}

		public string u()
		{
			return "IdEcPublicKey";
		}

		public string B()
		{
			return "";
		}

		/// <summary>
		/// Only the private value and curve name are encoded.
		/// </summary>
		public byte[] jx()
		{
			byte[] encoded = this.t.ys();
			return new RMT
			{
				Q = this.keyInfo.O,
				A = encoded
			}.u();
		}

		public RFC jj()
		{
			return this.keyInfo.h;
		}

		protected internal Asn1Codec.BigNumber t = null;

		private EFZ.Y keyInfo = new EFZ.Y();
	}
}
