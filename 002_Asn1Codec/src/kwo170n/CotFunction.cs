/*
 * Handles "COT": kF throws on a null argument, then divides FSw.q's result by FFH.F's result for
 * the same double, FSw.q being the call CosFunction also makes.
 */
namespace kwo170n
{
	public class CotFunction : nvi
	{
		public CotFunction()
			: base("COT", 8, 1, 1)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null)
			{
				throw nXj.f("COT", nXj.S("The parameter is not a valid value."));
			}
			double num = nvi.b.g(c[0], 0.0);
			object result = FSw.q(num, 595, 'Ƚ') / FFH.F(num, 'į', 'ř');
			return result;
		}
	}
}
