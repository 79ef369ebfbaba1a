namespace kwo170n
{
	/// <summary>
	/// RSA private key spec: T returns the modulus and B the second constructor argument.
	/// </summary>
	internal class RFv : RFn
	{
		private RiR.ajt values;
		internal RRM A;
		internal RRM e;
		internal RRM U;
		internal RRM Y;

		public RFv(RRM modulus, RRM publicExponent)
		{
			this.values = new RiR.ajt();
			object a = null;
			this.values.i = a as RRM;
			object h = null;
			this.values.w = h as RRM;
			object j = modulus;
			this.values.i = j as RRM;
			object n = publicExponent;
			this.values.w = n as RRM;
		}

		public RRM T()
		{
			return this.values.i;
		}

		public RRM B()
		{
			return this.values.w;
		}

	}

}
