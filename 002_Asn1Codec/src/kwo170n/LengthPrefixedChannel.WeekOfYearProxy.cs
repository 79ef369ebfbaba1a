using System;
using System.Globalization;

namespace kwo170n
{
	internal sealed partial class LengthPrefixedChannel
	{
		internal static int Q<T0>(T0 calendar, DateTime time, CalendarWeekRule rule, DayOfWeek firstDay, char key, int fallback) where T0 : Calendar {
			if(((key ^ fallback) - 57) == 0) {
				return calendar.GetWeekOfYear(time, rule, firstDay);
			}
			return fallback;
		}
	}
}
