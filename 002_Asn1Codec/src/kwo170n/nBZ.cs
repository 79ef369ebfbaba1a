/*
 * Implements the ABS function. A null first argument is rejected, and the value is read as a
 * double with 0d as the fallback and passed to FFH.F.
 */
namespace kwo170n
{
	public class nBZ : nvi
	{
		public nBZ() : base("ABS", 8, 1, 1)
		{
		}

		public override object kF(object[] arguments)
		{
			this.T(arguments);
			if (arguments[0] == null)
			{
				throw nXj.f("Function", nXj.S("You must set one parameter.", new object[0]), new object[0]);
			}
			double value = nvi.b.g(arguments[0], 0d);
			return FFH.F(value, '˭', 664);
		}
	}
}
