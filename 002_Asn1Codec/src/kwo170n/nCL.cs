/*
 * Builds an EHa from five integer arguments, read in the order year, month, day, hour and minute,
 * and passes 0 as the sixth value. Each read sits in its own try block, so a failed conversion
 * surfaces as a Function error naming that part, while the caught exception itself is dropped.
 */
using System;

namespace kwo170n
{
	public class nCL : nvi
	{
		public nCL() : base("SMALLDATETIMEFROMPARTS", 6, 5, 5)
		{
		}

		public override object kF(params object[] args)
		{
			this.T(args);
			int year;
			try
			{
				year = nvi.b.T(args[0], 0);
			}
			catch (Exception)
			{
				throw nXj.f("Function", nXj.S("Year is not a valid value.", new object[0]), new object[0]);
			}
			int month;
			try
			{
				month = nvi.b.T(args[1], 0);
			}
			catch (Exception)
			{
				throw nXj.f("Function", nXj.S("Month is not a valid value.", new object[0]), new object[0]);
			}
			int day;
			try
			{
				day = nvi.b.T(args[2], 0);
			}
			catch (Exception)
			{
				throw nXj.f("Function", nXj.S("Day is not a valid value.", new object[0]), new object[0]);
			}
			int hour;
			try
			{
				hour = nvi.b.T(args[3], 0);
			}
			catch (Exception)
			{
				throw nXj.f("Function", nXj.S("Hour is not a valid value.", new object[0]), new object[0]);
			}
			int minute;
			try
			{
				minute = nvi.b.T(args[4], 0);
			}
			catch (Exception)
			{
				throw nXj.f("Function", nXj.S("Minutes is not a valid value.", new object[0]), new object[0]);
			}
			object result = new EHa(year, month, day, hour, minute, 0);
			return result;
		}
	}
}
