namespace kwo170n
{
	internal sealed class RFL : RFv
	{

		private RRM primeQ;

		private RRM crtCoefficient;

		/// <summary>
		/// CRT form of the RSA private key spec: field e holds primeP, U and Y the two prime
		/// exponents.
		/// </summary>
		public RFL(RRM modulus, RRM privateExponent, RRM publicExponent, RRM primeP, RRM primeQ, RRM primeExponentP, RRM primeExponentQ, RRM crtCoefficient) : base(modulus, publicExponent)
		{
			// All fields are cleared first, then assigned in the order the constructor receives
			// them.
			this.A = null;
			this.e = null;
			this.primeQ = null;
			this.U = null;
			this.Y = null;
			this.crtCoefficient = null;
			this.A = privateExponent;
			this.e = primeP;
			this.primeQ = primeQ;
			this.U = primeExponentP;
			this.Y = primeExponentQ;
			this.crtCoefficient = crtCoefficient;
		}

		public RRM a()
		{
			RRM w = this.A;
			return w;
		}

		public RRM L()
		{
			return this.e;
		}

		public RRM i()
		{
			return this.primeQ;
		}

		public RRM f()
		{
			return this.U;
		}

		public RRM v()
		{
			return this.Y;
		}

		public RRM y()
		{
			RRM w = this.crtCoefficient;
			return w;
		}

	}

}
