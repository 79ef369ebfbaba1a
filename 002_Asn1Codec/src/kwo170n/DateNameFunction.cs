/*
 * Handles "DATENAME": kF checks the name in the first argument and reads the second argument as an
 * EHa. The lowercased name is mapped through a static alias table to a code whose case produces
 * the result. Most cases wrap one EHa value through ConcatProxy.K, some pass a pattern to lv, and
 * the tzoffset code and unknown names throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
namespace kwo170n
{
	public class DateNameFunction : nvi
	{
		/// <summary>
		/// Codes stored in datePartMap; this table adds TzOffset (13) to the 0 to 12 used by
		/// DateAddFunction and DateDiffFunction.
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

		private const int TzOffset = 13;

		private static nk datePartMap;

		public DateNameFunction()
			: base("DATENAME", 16, 2, 2)
		{
		}

		/// <summary>
		/// Runs once before first use; it has the same aliases as DateAddFunction plus "tzoffset"
		/// and "tz" for code 13, and "y" again means dayofyear.
		/// </summary>
		static DateNameFunction()
		{
			DateNameFunction.datePartMap = new nk();
			DateNameFunction.datePartMap.R("year", 0);
			DateNameFunction.datePartMap.R("yy", 0);
			DateNameFunction.datePartMap.R("yyyy", 0);
			DateNameFunction.datePartMap.R("quarter", 1);
			DateNameFunction.datePartMap.R("qq", 1);
			DateNameFunction.datePartMap.R("q", 1);
			DateNameFunction.datePartMap.R("month", 2);
			DateNameFunction.datePartMap.R("mm", 2);
			DateNameFunction.datePartMap.R("m", 2);
			DateNameFunction.datePartMap.R("dayofyear", 3);
			DateNameFunction.datePartMap.R("dy", 3);
			DateNameFunction.datePartMap.R("y", 3);
			DateNameFunction.datePartMap.R("day", 4);
			DateNameFunction.datePartMap.R("dd", 4);
			DateNameFunction.datePartMap.R("d", 4);
			DateNameFunction.datePartMap.R("week", 5);
			DateNameFunction.datePartMap.R("wk", 5);
			DateNameFunction.datePartMap.R("ww", 5);
			DateNameFunction.datePartMap.R("weekday", 6);
			DateNameFunction.datePartMap.R("dw", 6);
			DateNameFunction.datePartMap.R("hour", 7);
			DateNameFunction.datePartMap.R("hh", 7);
			DateNameFunction.datePartMap.R("minute", 8);
			DateNameFunction.datePartMap.R("mi", 8);
			DateNameFunction.datePartMap.R("n", 8);
			DateNameFunction.datePartMap.R("second", 9);
			DateNameFunction.datePartMap.R("ss", 9);
			DateNameFunction.datePartMap.R("s", 9);
			DateNameFunction.datePartMap.R("millisecond", 10);
			DateNameFunction.datePartMap.R("ms", 10);
			DateNameFunction.datePartMap.R("microsecond", 11);
			DateNameFunction.datePartMap.R("mcs", 11);
			DateNameFunction.datePartMap.R("nanosecond", 12);
			DateNameFunction.datePartMap.R("ns", 12);
			DateNameFunction.datePartMap.R("tzoffset", 13);
			DateNameFunction.datePartMap.R("tz", 13);
		}

		public override object kF(object[] c)
		{
			T(c);
			// The first argument must be non-null and aR.h of its string above zero, else the
			// date-part exception is thrown before the date is read.
			if (c[0] == null || aR.h<string>(nvi.b.w(c[0], null), '͗', '̲') <= 0)
			{
				throw nXj.f("Function", nXj.S("The date part cannot be null."));
			}
			IEnumerable<char> enumerable = nvi.b.w(c[1], null);
			object obj = nvi.b.C(enumerable as string, new EHa());
			int num = -1;
			// The name is lowercased both for this check and for the K call, matching the
			// all-lowercase keys.
			if (OrdinalKeyList.b<object, Hashtable>(DateNameFunction.datePartMap, (nvi.b.w(c[0], null)).ToLower(), 953, 'ν'))
			{
				num = (int)DateNameFunction.datePartMap.K((nvi.b.w(c[0], null)).ToLower());
			}
			switch (num)
			{
			case 0:
				return ConcatProxy.K<object, object>("", (object)((EHa)obj).ys(), 'ȹ', 'Ɇ');
			case 1:
				// Integer division groups 1 to 12 into 1 to 4: a yP() of 5 gives (5 - 1) / 3 + 1 =
				// 2, and 12 gives 11 / 3 + 1 = 4.
				return ConcatProxy.K<object, object>("", (object)((((EHa)obj).yP() - 1) / 3 + 1), '\u0005', 'z');
			case 2:
				// Passes the pattern "MMMM"; the weekday case below passes "dddd" to the same lv.
				return ((EHa)obj).lv("MMMM");
			case 3:
				return ConcatProxy.K<object, object>("", (object)((EHa)obj).yW(), 'Χ', 'Ϙ');
			case 4:
				return ConcatProxy.K<object, object>("", (object)((EHa)obj).yn(), 'Ϡ', 'Ο');
			case 5:
				// Hands a new GregorianCalendar, yI(), CalendarWeekRule.FirstDay and
				// DayOfWeek.Sunday to LengthPrefixedChannel.Q, then wraps its value through
				// ConcatProxy.K.
				return ConcatProxy.K<object, object>("", (object)LengthPrefixedChannel.Q<Calendar>(new GregorianCalendar(), ((EHa)obj).yI(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday, '\0', 57), '˙', 'ʦ');
			case 6:
				return ((EHa)obj).lv("dddd");
			case 7:
				return ConcatProxy.K<object, object>("", (object)((EHa)obj).yj(), 'Ę', 'ŧ');
			case 8:
				return ConcatProxy.K<object, object>("", (object)((EHa)obj).yo(), 'ί', 'ϐ');
			case 9:
				return ConcatProxy.K<object, object>("", (object)((EHa)obj).yR(), 'Ȭ', 'ɓ');
			case 10:
				// Unlike the other numeric cases, this one builds its string with plain C#
				// concatenation instead of ConcatProxy.K.
				return "" + ((EHa)obj).yL();
			// The microsecond and nanosecond codes make the same lv call.
			case 11:
				return ((EHa)obj).lv("");
			case 12:
				return ((EHa)obj).lv("");
			case 13:
				throw nXj.f("Function", nXj.S("TZoffset is not yet supported."));
			default:
				throw nXj.f("Function", nXj.S("Invalid date-part string."));
			}
		}
	}
}
