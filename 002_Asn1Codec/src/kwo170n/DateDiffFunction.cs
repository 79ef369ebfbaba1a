/*
 * Handles "DATEDIFF": kF returns null when either date argument is null, otherwise reads both as
 * EHa values and lowercases the name in the first argument to look up its code in a static alias
 * table. Only the day, hour, minute, second and millisecond codes produce a result, by calling g
 * on the third argument's EHa with the second's EHa and an int. Every other known code, and any
 * name the lookup does not find, throws.
 */
using System;
using System.Collections;

namespace kwo170n
{
	public class DateDiffFunction : nvi
	{
		/// <summary>
		/// Codes stored in datePartMap, the same as DateAddFunction's; the switch in kF uses them
		/// as literals.
		/// </summary>
		private const int Year = 0;

		private const int Quarter = 1;

		private const int Month = 2;

		private const int DayOfYear = 3;

		private const int Day = 4;

		private const int Week = 5;

		private const int Weekday = 6;

		private const int Hour = 7;

		private const int Minute = 8;

		private const int Second = 9;

		private const int Millisecond = 10;

		private const int Microsecond = 11;

		private const int Nanosecond = 12;

		private static nk datePartMap;

		public DateDiffFunction()
			: base("DATEDIFF", 12, 3, 3)
		{
		}

		/// <summary>
		/// Fills the table once before first use; its names and codes match DateAddFunction's
		/// table, so a name accepted there is also recognised here, though most of its codes throw
		/// in kF.
		/// </summary>
		static DateDiffFunction()
		{
			DateDiffFunction.datePartMap = new nk();
			DateDiffFunction.datePartMap.R("year", 0);
			DateDiffFunction.datePartMap.R("yy", 0);
			DateDiffFunction.datePartMap.R("yyyy", 0);
			DateDiffFunction.datePartMap.R("quarter", 1);
			DateDiffFunction.datePartMap.R("qq", 1);
			DateDiffFunction.datePartMap.R("q", 1);
			DateDiffFunction.datePartMap.R("month", 2);
			DateDiffFunction.datePartMap.R("mm", 2);
			DateDiffFunction.datePartMap.R("m", 2);
			DateDiffFunction.datePartMap.R("dayofyear", 3);
			DateDiffFunction.datePartMap.R("dy", 3);
			DateDiffFunction.datePartMap.R("y", 3);
			DateDiffFunction.datePartMap.R("day", 4);
			DateDiffFunction.datePartMap.R("dd", 4);
			DateDiffFunction.datePartMap.R("d", 4);
			DateDiffFunction.datePartMap.R("week", 5);
			DateDiffFunction.datePartMap.R("wk", 5);
			DateDiffFunction.datePartMap.R("ww", 5);
			DateDiffFunction.datePartMap.R("weekday", 6);
			DateDiffFunction.datePartMap.R("dw", 6);
			DateDiffFunction.datePartMap.R("hour", 7);
			DateDiffFunction.datePartMap.R("hh", 7);
			DateDiffFunction.datePartMap.R("minute", 8);
			DateDiffFunction.datePartMap.R("mi", 8);
			DateDiffFunction.datePartMap.R("n", 8);
			DateDiffFunction.datePartMap.R("second", 9);
			DateDiffFunction.datePartMap.R("ss", 9);
			DateDiffFunction.datePartMap.R("s", 9);
			DateDiffFunction.datePartMap.R("millisecond", 10);
			DateDiffFunction.datePartMap.R("ms", 10);
			DateDiffFunction.datePartMap.R("microsecond", 11);
			DateDiffFunction.datePartMap.R("mcs", 11);
			DateDiffFunction.datePartMap.R("nanosecond", 12);
			DateDiffFunction.datePartMap.R("ns", 12);
		}

		public override object kF(object[] c)
		{
			T(c);
			// Unlike an unusable name, a null date does not throw: the call yields null before the
			// name is read.
			if (c[1] == null || c[2] == null)
			{
				return null;
			}
			object obj = nvi.b.C(c[1], new EHa(0L));
			object obj2 = nvi.b.C(c[2], new EHa(0L));
			// Lowercased because every key is lowercase, e.g. "HH" finds code 7.
			IComparable comparable = (nvi.b.w(c[0], "")).ToLower();
			int num = -1;
			if (OrdinalKeyList.b<object, Hashtable>(DateDiffFunction.datePartMap, (comparable as string), 815, '̫'))
			{
				num = (int)DateDiffFunction.datePartMap.K((string)((object)comparable));
			}
			object result;
			// Example: "mi" gives code 8, so the result is g on the third argument's EHa with the
			// second's EHa and 2; day, hour, minute, second and millisecond pass 0 to 4 in that
			// order.
			switch (num)
			{
			case 0:
				throw nXj.f("Function", nXj.S("Year is not yet supported."));
			case 1:
				throw nXj.f("Function", nXj.S("Quarter is not yet supported."));
			case 2:
				throw nXj.f("Function", nXj.S("Month is not yet supported."));
			case 3:
				throw nXj.f("Function", nXj.S("Dayofyear is not yet supported."));
			case 4:
				result = ((EHa)obj2).g((EHa)obj, 0);
				break;
			case 5:
				throw nXj.f("Function", nXj.S("Week is not yet supported."));
			case 6:
				throw nXj.f("Function", nXj.S("Weekday is not yet supported."));
			case 7:
				result = (obj2 as EHa).g((EHa)obj, 1);
				break;
			case 8:
				result = ((EHa)obj2).g(obj as EHa, 2);
				break;
			case 9:
				result = (obj2 as EHa).g((EHa)obj, 3);
				break;
			case 10:
				result = (obj2 as EHa).g(obj as EHa, 4);
				break;
			case 11:
				throw nXj.f("Function", nXj.S("Microsecond is not yet supported."));
			case 12:
				throw nXj.f("Function", nXj.S("Nanosecond is not yet supported."));
			default:
				throw nXj.f("Function", nXj.S("Invalid date part string [{0}],", new object[]
				{
					(string)((object)comparable)
				}));
			}
			return result;
		}
	}
}
