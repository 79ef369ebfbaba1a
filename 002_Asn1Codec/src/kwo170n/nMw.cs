namespace kwo170n
{
	/// <summary>
	/// MOD(a, b): the remainder; the double remainder when either side is a double, else the int one.
	/// </summary>
	public partial class nMw : nvi
	{
		public nMw()
			: base("MOD", 11, 2, 2)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null || c[1] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			object result;
			if (c[0] is double || c[1] is double)
			{
				result = nvi.b.g(c[0], 0.0) % nvi.b.g(c[1], 0.0);
			}
			else
			{
				result = nvi.b.T(c[0], 0) % nvi.b.T(c[1], 0);
			}
			return result;
		}
	}
}
