using kwo170n;
namespace kwo170n
{
	/// <summary>
	/// Holds two private fields of its own plus values in inherited fields. Clone does not copy the
	/// gel object, so the clone shares it.
	/// </summary>
	internal sealed class RdR : Asn1Codec.KeyBase
	{
		private string w;

		private long v;

		private EdY.SharedText gel = new EdY.SharedText();

		public RdR(long _, string _0, string _1, string _2, string _3, string _4, long _5, long _6, string _7)
		{
			// The arguments go in order into R, t, v, P, gel.F, w, the private v, n and Q, and
			// getters return them in the same order.
			R = _;
			t = _0;
			base.v = _1;
			P = _2;
			RdR rdR = this;
			string f = _3;
			rdR.gel.F = f;
			w = _4;
			v = _5;
			n = _6;
			base.Q = _7;
		}

		/// <summary>
		/// Starts every string as empty and every number as zero instead of null.
		/// </summary>
		public RdR()
		{
			R = 0L;
			t = "";
			base.v = "";
			P = "";
			RdR rdR = this;
			string f = "";
			rdR.gel.F = f;
			w = "";
			v = 0L;
			n = 0L;
			base.Q = "";
		}

		public long Q()
		{
			return R;
		}

		public string f()
		{
			return t;
		}

		public string O()
		{
			return base.v;
		}

		public string i()
		{
			return P;
		}

		public string J()
		{
			return gel.F;
		}

		public string g()
		{
			return w;
		}

		public long L()
		{
			return v;
		}

		public long K()
		{
			return n;
		}

		public string r()
		{
			return base.Q;
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
