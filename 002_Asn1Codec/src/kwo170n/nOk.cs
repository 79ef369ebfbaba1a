/*
 * Implements the ACOS function. It rejects a null argument, reads the value as a float, and
 * returns null for values outside -1 to 1 instead of calling InverseTrigProxy.j.
 */
namespace kwo170n
{
	public class nOk : nvi
	{
		public nOk() : base("ACOS", 8, 1, 1)
		{
		}

		public override object kF(object[] arguments)
		{
			this.T(arguments);
			if (arguments[0] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
			}
			float value = nvi.b.m(arguments[0], -2f);
			if (-1f > value || value > 1f)
			{
				return null;
			}
			return InverseTrigProxy.j(value, 'Ǥ', 481);
		}
	}
}
