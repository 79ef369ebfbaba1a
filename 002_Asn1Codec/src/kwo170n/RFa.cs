namespace kwo170n
{
	/// <summary>
	/// DSA private key spec: private value x, with prime p and base g kept in values.i and
	/// values.w.
	/// </summary>
	internal sealed class RFa : RFn
	{

		private RRM privateValue;

		private RRM subprime;

		private RiR.ajt values;

		public RFa(RRM privateValue, RRM prime, RRM subprime, RRM baseValue)
		{
			this.values = new RiR.ajt();
			this.privateValue = null;
			object n = null;
			this.values.i = n as RRM;
			this.subprime = null;
			object h = null;
			this.values.w = h as RRM;
			this.privateValue = privateValue;
			object j = prime;
			this.values.i = j as RRM;
			this.subprime = subprime;
			object x = baseValue;
			this.values.w = x as RRM;
		}

		public RRM f()
		{
			return this.privateValue;
		}

		public RRM P()
		{
			return this.values.i;
		}

		public RRM D()
		{
			return this.subprime;
		}

		public RRM E()
		{
			return this.values.w;
		}
	}
}
