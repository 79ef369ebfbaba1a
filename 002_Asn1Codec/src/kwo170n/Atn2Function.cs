/*
 * Handles "ATN2": kF throws unless both arguments are non-null, then returns RTp.A on their two
 * doubles, with the first argument first.
 */
namespace kwo170n
{
	public class Atn2Function : nvi
	{
		public Atn2Function()
			: base("ATN2", 8, 2, 2)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null || c[1] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			double num = nvi.b.g(c[0], 0.0);
			double y = nvi.b.g(c[1], 0.0);
			object result = RTp.A(num, y, 63, 124);
			return result;
		}
	}
}
