/*
 * Handles "ASIN": kF throws on a null first argument, otherwise returns InverseTrigProxy.j applied
 * to the double nvi.b.g gives for it.
 */
namespace kwo170n
{
	public class AsinFunction : nvi
	{
		public AsinFunction()
			: base("ASIN", 8, 1, 1)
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
			object result = InverseTrigProxy.j(num, 'ĥ', 291);
			return result;
		}
	}
}
