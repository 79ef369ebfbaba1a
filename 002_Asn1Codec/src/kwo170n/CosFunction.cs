/*
 * Handles "COS": kF throws on a null first argument, otherwise returns FSw.q applied to the double
 * nvi.b.g gives for it.
 */
namespace kwo170n
{
	public class CosFunction : nvi
	{
		public CosFunction()
			: base("COS", 8, 1, 1)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			double value = nvi.b.g(c[0], 0.0);
			object result = FSw.q(value, 422, 'ǈ');
			return result;
		}
	}
}
