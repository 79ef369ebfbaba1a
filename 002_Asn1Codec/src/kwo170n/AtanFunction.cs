/*
 * Handles "ATAN": kF throws on a null first argument, otherwise returns MathAtanProxy.T applied to
 * the double nvi.b.g gives for it.
 */
namespace kwo170n
{
	public class AtanFunction : nvi
	{
		public AtanFunction()
			: base("ATAN", 8, 1, 1)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			double num = nvi.b.g(c[0], 0.0);
			object result = MathAtanProxy.T(num, 31, 45);
			return result;
		}
	}
}
