
/*
 * Throws a Function error if either argument is null; otherwise converts both to doubles and
 * returns Raw.d of them.
 */
namespace kwo170n
{
	public class nMM : nvi
	{
		public nMM() : base("POWER", 8, 2, 2)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			if (args[0] == null || args[1] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			double value = nvi.b.g(args[0], 0.0);
			double exponent = nvi.b.g(args[1], 0.0);
			return Raw.d(value, exponent, 499, 'Ƴ');
		}

		/// <summary>
		/// Math.Ceiling rounds up to the next whole number, so 2.1 gives 3 and -2.1 gives -2.
		/// </summary>
		internal static double i(double value, int key, int check)
		{
			return System.Math.Ceiling(value);
		}
	}
}
