/*
 * Handles "CEILING": kF throws on a null first argument, passes its double to nMM.i and returns
 * nvi.b.T of that result; only the first argument is read.
 */
namespace kwo170n
{
	public partial class CeilingFunction : nvi
	{

		public CeilingFunction()
			: base("CEILING", 11, 1, 255)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			double d = nvi.b.g(c[0], 0.0);
			object result = nvi.b.T((object)nMM.i(d, 889, 798), 0);
			return result;
		}
	}
}
