/*
 * Handles "DATEFROMPARTS": kF throws if any of its three arguments is null, reads each through
 * nvi.b.T with 0, and passes them in order to the three-int EHa constructor.
 */
namespace kwo170n
{
	public class DateFromPartsFunction : nvi
	{
		public DateFromPartsFunction()
			: base("DATEFROMPARTS", 5, 3, 3)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			if (c[0] == null || c[1] == null || c[2] == null)
			{
				throw nXj.f("Function", nXj.S("The parameter is not a valid value."));
			}
			int year = nvi.b.T(c[0], 0);
			int month = nvi.b.T(c[1], 0);
			int day = nvi.b.T(c[2], 0);
			object result = new EHa(year, month, day);
			return result;
		}
	}
}
