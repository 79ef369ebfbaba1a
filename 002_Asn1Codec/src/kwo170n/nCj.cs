
/*
 * Returns the argument's double value multiplied by itself; a null argument throws a Function
 * error instead of being squared.
 */
namespace kwo170n
{
	public class nCj : nvi
	{
		public nCj() : base("SQUARE", 8, 1, 1)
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
			return value * value;
		}
	}
}
