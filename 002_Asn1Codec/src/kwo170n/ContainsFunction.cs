/*
 * Handles "CONTAINS": kF throws when the second argument is null, then returns 1 if DeleteTable.t
 * on the two argument strings gives zero or more, and 0 if it gives a negative number.
 */
namespace kwo170n
{
	public class ContainsFunction : nvi
	{
		public ContainsFunction()
			: base("CONTAINS", 11, 1, 3)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[1] == null)
			{
				throw nXj.f("CONTAINS", nXj.S("The parameter is not a valid value."));
			}
			object result;
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(nvi.b.w(c[0], null), nvi.b.w(c[1], null), 105, 35) >= 0)
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			return result;
		}
	}
}
