/*
 * Keeps one address entry made of a name, an address, an extra text and an integer kind, each with
 * a getter and a setter. y prints the bare address, or the quoted name followed by the address in
 * angle brackets. Equality uses only the address and kind, and the hash is the kind alone, so
 * entries that differ only in name or extra text compare equal.
 */
namespace kwo170n
{
	internal sealed class RpQ : Asn1Codec.KeyBase
	{
		internal sealed class ail
		{
			internal OY R;
		}
		/// <summary>
		/// Named values for kind. The shorter constructors pass 0, which is T. N accepts any int
		/// and does not check it against these.
		/// </summary>
		public const int T = 0;
		public const int q = 1;
		public const int x = 2;
		private int kind;
		private nuZ.YJ.B fields;
		public RpQ() : this("", "", "", 0)
		{
		}
		public RpQ(string address) : this("", address, "", 0)
		{
		}
		public RpQ(string address, int kind) : this("", address, "", kind)
		{
		}
		public RpQ(string name, string address, string extra, int kind)
		{
			this.fields = new nuZ.YJ.B();
			this.fields.i = "";
			this.fields.w = "";
			this.fields.j = "";
			this.kind = 0;
			this.fields.i = name;
			this.fields.w = address;
			this.fields.j = extra;
			this.kind = kind;
		}
		public string i()
		{
			return this.fields.i;
		}
		public string Q()
		{
			return this.fields.w;
		}
		public string u()
		{
			return this.fields.j;
		}
		public int L()
		{
			return this.kind;
		}
		public void f(string name)
		{
			this.fields.i = name;
		}
		public void Q(string address)
		{
			this.fields.w = address;
		}
		public void v(string extra)
		{
			this.fields.j = extra;
		}
		public void N(int kind)
		{
			this.kind = kind;
		}
		public string y()
		{
			string result;
			// Example: name x and address y@z give "x" <y@z>, joined by EkR.f from the five
			// pieces. When aR.h gives 0 or less for the name, only y@z comes back.
			bool hasName = aR.h<string>(this.fields.i, '\u0015', 'p') > 0;
			if (hasName)
			{
				string[] parts = new string[]
				{
					"\"",
					this.fields.i,
					"\" <",
					this.fields.w,
					">"
				};
				result = EkR.f(parts, '͙', 895);
			}
			else
			{
				result = this.fields.w;
			}
			return result;
		}
		public override bool Equals(object z)
		{
			bool result;
			if (z is RpQ)
			{
				RpQ other = (RpQ)z;
				result = StringEqualsProxy.Q<string, string>(this.fields.w, other.Q(), 547, 537) && this.kind == other.L();
			}
			else
			{
				result = false;
			}
			return result;
		}
		public override int GetHashCode()
		{
			// Equal entries always share a kind, so returning only kind keeps the hash consistent
			// with Equals.
			int result = this.kind;
			return result;
		}
		public override object Clone()
		{
			object result = base.MemberwiseClone();
			return result;
		}
	}
}
