
/*
 * Throws a Function error for a null argument; otherwise converts it to a double and returns
 * SquareRootProxy.g of it.
 */
namespace kwo170n
{
	public partial class nCT : nvi
	{
		public nCT() : base("SQRT", 8, 1, 1)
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
			return SquareRootProxy.g(value, 706, 'ʦ');
		}
	}
}
