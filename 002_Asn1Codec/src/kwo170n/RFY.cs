namespace kwo170n
{
	/// <summary>
	/// DSA public key spec: public value y, prime p (held in values.n), subprime q and base g.
	/// </summary>
	internal sealed class RFY : RFn
	{

		private RRM publicValue;

		private RRM subprime;

		private RRM baseValue;

		private nCu.acx values;

		public RFY(RRM publicValue, RRM prime, RRM subprime, RRM baseValue)
		{
			this.values = new nCu.acx();
			this.publicValue = null;
			object n = null;
			this.values.n = n as RRM;
			this.subprime = null;
			this.baseValue = null;
			this.publicValue = publicValue;
			object h = prime;
			this.values.n = h as RRM;
			this.subprime = subprime;
			this.baseValue = baseValue;
		}

		public RRM K()
		{
			return this.publicValue;
		}

		public RRM H()
		{
			return this.values.n;
		}

		public RRM O()
		{
			return this.subprime;
		}

		public RRM g()
		{
			return this.baseValue;
		}

		/// <summary>
		/// Auto layout lets the runtime reorder these fields, so the struct has no fixed memory
		/// layout.
		/// </summary>
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct n
		{
			internal byte[] h;

			internal int O;

			internal string d;

			internal string U;

			internal string C;

			internal string M;

			internal string t;

			internal string j;

			internal string L;

			internal bool B;

			internal Rdj P;

		}

	}

}
