/*
 * Maps the int that yP returns for the argument's EHa to a quarter number: 1 to 3 give 1, 4 to 6
 * give 2, 7 to 9 give 3 and 10 to 12 give 4. A value of 0 or below, or above 12, throws a Function
 * error.
 */
namespace kwo170n
{
	public class nMC : nvi
	{
		public nMC() : base("QUARTER", 12, 1, 1)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			object date = nvi.b.C(args[0], new EHa());
			int month = ((EHa)date).yP();
			object result;
			if (month <= 0)
			{
				throw nXj.f("Function", nXj.S("Month is not a valid value.", new object[0]), new object[0]);
			}
			// The tests run in rising order, so 8 passes neither <= 3 nor <= 6 and stops at <= 9,
			// giving 3.
			if (month <= 3)
			{
				result = 1;
			}
			else if (month <= 6)
			{
				result = 2;
			}
			else if (month <= 9)
			{
				result = 3;
			}
			else
			{
				if (month > 12)
				{
					throw nXj.f("Function", nXj.S("Month is not a valid value.", new object[0]), new object[0]);
				}
				result = 4;
			}
			return result;
		}
	}
}
