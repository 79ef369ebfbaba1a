
/*
 * Throws a Function error for a null argument; otherwise converts it to a double and returns FFH.F
 * of it.
 */
namespace kwo170n
{
	public class nCv : nvi
	{
		public nCv() : base("SIN", 8, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			double value = nvi.b.g(args[0], 0.0);
			return FFH.F(value, '8', 'N');
		}
	}
}
