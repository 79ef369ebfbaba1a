/*
 * Handles "DATEADD": kF lowercases the name in the first argument and looks up its code in a
 * static alias table. That code picks which EHa method is called on the third argument's EHa, with
 * the second argument read as a long. Names the lookup does not find, and the microsecond and
 * nanosecond codes, throw; otherwise that same EHa object is returned.
 */
using System.Collections;

namespace kwo170n
{
	public class DateAddFunction : nvi
	{
		/// <summary>
		/// Names for the codes stored in datePartMap; the switch in kF tests the same numbers as
		/// literals, so the two must be kept in step.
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

		public DateAddFunction()
			: base("DATEADD", 6, 3, 3)
		{
		}

		public override object kF(object[] c)
		{
			T(c);
			long datepart = nvi.b.H(c[1], 0L);
			object obj = nvi.b.C(c[2], new EHa());
			// Every key in datePartMap is lowercase, so lowercasing first makes the lookup
			// case-insensitive, e.g. "QQ" finds code 1.
			object obj2 = (c[0] == null) ? "" : (nvi.b.w(c[0], "")).ToLower();
			int num = -1;
			if (OrdinalKeyList.b<object, Hashtable>(DateAddFunction.datePartMap, (string)obj2, 584, 'Ɍ'))
			{
				num = (int)DateAddFunction.datePartMap.K((string)obj2);
			}
			// Example: "wk" with a second argument of 2 gives code 5, so u receives 7 * 2 = 14;
			// dayofyear, day and weekday all pass the value to u unchanged.
			switch (num)
			{
			// Every case except second and millisecond casts the long to int before the call;
			// those two pass the long as is.
			case 0:
				((EHa)obj).lK((int)datepart);
				break;
			case 1:
				((EHa)obj).a((int)datepart * 3);
				break;
			case 2:
				((EHa)obj).a((int)datepart);
				break;
			case 3:
				((EHa)obj).u((int)datepart);
				break;
			case 4:
				((EHa)obj).u((int)datepart);
				break;
			case 5:
				((EHa)obj).u(7 * (int)datepart);
				break;
			case 6:
				((EHa)obj).u((int)datepart);
				break;
			case 7:
				((EHa)obj).Q((int)datepart);
				break;
			case 8:
				((EHa)obj).J((int)datepart);
				break;
			case 9:
				((EHa)obj).lf(datepart);
				break;
			case 10:
				((EHa)obj).m(datepart);
				break;
			case 11:
				throw nXj.f("Function", nXj.S("Microsecond is not yet supported."));
			case 12:
				throw nXj.f("Function", nXj.S("Nanosecond is not yet supported."));
			default:
				throw nXj.f("Function", nXj.S("Invalid date part string [{0}],", new object[]
				{
					(string)obj2
				}));
			}
			// Any value returned by the calls above is discarded; obj itself is what comes back.
			object result = (EHa)obj;
			return result;
		}

		/// <summary>
		/// Runs once before the class is first used, so the table is full before any kF call; note
		/// that "y" maps to dayofyear (3), not year, and "n" maps to minute.
		/// </summary>
		static DateAddFunction()
		{
			DateAddFunction.datePartMap = new nk();
			DateAddFunction.datePartMap.R("year", 0);
			DateAddFunction.datePartMap.R("yy", 0);
			DateAddFunction.datePartMap.R("yyyy", 0);
			DateAddFunction.datePartMap.R("quarter", 1);
			DateAddFunction.datePartMap.R("qq", 1);
			DateAddFunction.datePartMap.R("q", 1);
			DateAddFunction.datePartMap.R("month", 2);
			DateAddFunction.datePartMap.R("mm", 2);
			DateAddFunction.datePartMap.R("m", 2);
			DateAddFunction.datePartMap.R("dayofyear", 3);
			DateAddFunction.datePartMap.R("dy", 3);
			DateAddFunction.datePartMap.R("y", 3);
			DateAddFunction.datePartMap.R("day", 4);
			DateAddFunction.datePartMap.R("dd", 4);
			DateAddFunction.datePartMap.R("d", 4);
			DateAddFunction.datePartMap.R("week", 5);
			DateAddFunction.datePartMap.R("wk", 5);
			DateAddFunction.datePartMap.R("ww", 5);
			DateAddFunction.datePartMap.R("weekday", 6);
			DateAddFunction.datePartMap.R("dw", 6);
			DateAddFunction.datePartMap.R("hour", 7);
			DateAddFunction.datePartMap.R("hh", 7);
			DateAddFunction.datePartMap.R("minute", 8);
			DateAddFunction.datePartMap.R("mi", 8);
			DateAddFunction.datePartMap.R("n", 8);
			DateAddFunction.datePartMap.R("second", 9);
			DateAddFunction.datePartMap.R("ss", 9);
			DateAddFunction.datePartMap.R("s", 9);
			DateAddFunction.datePartMap.R("millisecond", 10);
			DateAddFunction.datePartMap.R("ms", 10);
			DateAddFunction.datePartMap.R("microsecond", 11);
			DateAddFunction.datePartMap.R("mcs", 11);
			DateAddFunction.datePartMap.R("nanosecond", 12);
			DateAddFunction.datePartMap.R("ns", 12);
		}
	}
}
