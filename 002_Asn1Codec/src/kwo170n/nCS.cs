
/*
 * Maps a numeric argument to 0, -1 or 1 by comparing it with zero, and throws a Function error for
 * a null argument.
 */
namespace kwo170n
{
	public class nCS : nvi
	{
		public nCS() : base("SIGN", 11, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			double value = nvi.b.g(args[0], 1.0);
			// NaN fails both comparisons and falls through to 1, while -0.0 equals 0.0 and gives
			// 0.
			if (value == 0.0)
			{
				return 0;
			}
			if (value < 0.0)
			{
				return -1;
			}
			return 1;
		}
	}
}
