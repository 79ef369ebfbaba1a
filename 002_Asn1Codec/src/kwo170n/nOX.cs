/*
 * Answers DATEPART: the first argument names a date part, the second is the date text, and an
 * optional third sets the first day of the week. The part name is lowercased and looked up in a
 * static table, built once in the static constructor, that maps every accepted alias to one of
 * fifteen indexes from 0 to 14. The date text is turned into an EHa and the week start is checked
 * and shifted. A switch on the index then picks the part; most cases return it as text.
 */
using System;
using System.Globalization;
using System.Linq;

namespace kwo170n
{
    public class nOX : nvi
    {
        /// <summary>
        /// These constants name the indexes stored in datePartNames and switched on in kF; the
        /// registrations for indexes 0 to 9 use literal numbers instead of these names.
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
        private const int IsoWeek = 14;
        /// <summary>
        /// Shared by all instances and filled once in the static constructor; kF only reads it.
        /// </summary>
        private static nk datePartNames;
        public nOX()
        : base("DATEPART", 16, 2, 3)
        {
        }
        static nOX()
        {
            datePartNames = new nk();
            datePartNames.R("year", 0);
            datePartNames.R("yy", 0);
            datePartNames.R("yyyy", 0);
            datePartNames.R("quarter", 1);
            datePartNames.R("qq", 1);
            datePartNames.R("q", 1);
            datePartNames.R("month", 2);
            datePartNames.R("mm", 2);
            datePartNames.R("m", 2);
            datePartNames.R("dayofyear", 3);
            datePartNames.R("dy", 3);
            // The single letter y maps to day of year, not year, and m maps to month; minutes use
            // mi or n.
            datePartNames.R("y", 3);
            datePartNames.R("day", 4);
            datePartNames.R("dd", 4);
            datePartNames.R("d", 4);
            datePartNames.R("week", 5);
            datePartNames.R("wk", 5);
            datePartNames.R("ww", 5);
            datePartNames.R("weekday", 6);
            datePartNames.R("dw", 6);
            datePartNames.R("hour", 7);
            datePartNames.R("hh", 7);
            datePartNames.R("minute", 8);
            datePartNames.R("mi", 8);
            datePartNames.R("n", 8);
            datePartNames.R("second", 9);
            datePartNames.R("ss", 9);
            datePartNames.R("s", 9);
            datePartNames.R("millisecond", Millisecond);
            datePartNames.R("ms", Millisecond);
            datePartNames.R("microsecond", Microsecond);
            datePartNames.R("mcs", Microsecond);
            datePartNames.R("nanosecond", Nanosecond);
            datePartNames.R("ns", Nanosecond);
            datePartNames.R("tzoffset", TzOffset);
            datePartNames.R("tz", TzOffset);
            datePartNames.R("iso_week", IsoWeek);
            datePartNames.R("isowk", IsoWeek);
            datePartNames.R("isoww", IsoWeek);
        }
        public override object kF(object[] c)
        {
            this.T(c);
            object dateText;
            string dateFirstText;
            object partName;
            EHa date;
            int dateFirst;
            bool dateFirstValid;
            int partIndex;
            int weekday;
            // A null or empty part name is rejected before the date or the week start is read.
            bool hasPart = c[0] != null && nvi.b.w(c[0], null).Length > 0;
            if (!hasPart)
            {
                throw nXj.f("Function", nXj.S("The date part cannot be null.", new object[0]), new object[0]);
            }
            dateText = nvi.b.w(c[1], null);
            dateFirstText = "";
            partName = (nvi.b.w(c[0], null)).ToLower();
            if (c.Length > 2)
            {
                dateFirstText = nvi.b.w(c[2], null);
            }
            date = (EHa)nvi.b.C((string)dateText, new EHa());
            dateFirst = 7;
            dateFirstValid = false;
            try
            {
                if (!(dateFirstText == null || !(dateFirstText.Length > 0)))
                {
                    dateFirst = dateFirstText.Length;
                }
                if (!(1 > dateFirst || 7 < dateFirst))
                {
                    dateFirstValid = true;
                }
            }
            catch (global::System.Exception)
            {
                dateFirstValid = false;
            }
            if (!dateFirstValid)
            {
                throw nXj.f("Function", nXj.S("The datefirst parameter must be an integer from 1 to 7.", new object[0]), new object[0]);
            }
            // Shifts the accepted 1 to 7 into the range the later cases use: 7 becomes 1, 1
            // becomes 2 and 6 becomes 7.
            dateFirst = dateFirst % 7 + 1;
            partIndex = -1;
            // If this check fails, partIndex stays -1 and reaches the default case, which reports
            // an invalid date-part string.
            if (OrdinalKeyList.b<object, System.Collections.Hashtable>(datePartNames, (string)partName, 339, 'ŗ'))
            {
                partIndex = (int)datePartNames.K((string)partName);
            }
            switch (partIndex)
            {
                case 0:
                    return (date.ys() + "");
                case 1:
                    // Groups 1 to 12 into 1 to 4 in steps of three: 5 gives (4 / 3) + 1 = 2, and
                    // 12 gives (11 / 3) + 1 = 4.
                    return ((date.yP() - 1) / 3 + 1 + "");
                case 2:
                    return (date.yP() + "");
                case 3:
                    return (date.yW() + "");
                case 4:
                    return (date.yn() + "");
                case 5:
                    // The week starts on the DayOfWeek numbered dateFirst - 1, so the default
                    // dateFirst, shifted to 1, means Sunday. FirstDay makes the week holding the
                    // first day of the year week 1.
                    return (CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.yI(), CalendarWeekRule.FirstDay, (DayOfWeek)(dateFirst - 1)) + "");
                case 6:
                    // The two returns keep the result between 1 and 7, counted from dateFirst.
                    // With dateFirst 1, weekday 3 gives 3; with dateFirst 2, weekday 1 gives 1 - 2
                    // + 8 = 7.
                    weekday = (int)date.yU() + 1;
                    if (!(weekday < dateFirst))
                    {
                        return (weekday - dateFirst + 1 + "");
                    }
                    return (weekday - dateFirst + 8 + "");
                case 7:
                    return (date.yj() + "");
                case 8:
                    return (date.yo() + "");
                case 9:
                    return (date.yR() + "");
                case 10:
                    return (date.yL() + "");
                case 11:
                // Microsecond and nanosecond share one branch and return what date.lv gives for an
                // empty string, not text built here.
                case 12:
                    return date.lv("");
                case 13:
                    throw nXj.f("Function", nXj.S("TZoffset is not yet supported.", new object[0]), new object[0]);
                case 14:
                    // ISO 8601: weeks start on Monday and a week is in the year of its Thursday, whatever datefirst is.
                    DateTime t = date.yI();
                    // (DayOfWeek + 6) % 7 counts Monday as 0 and Sunday as 6. Adding 3 minus that
                    // count lands on the Thursday of the same Monday-started week, so a Sunday
                    // moves back three days.
                    return (CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(t.AddDays(3 - ((int)t.DayOfWeek + 6) % 7), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday) + "");
                default:
                    throw nXj.f("Function", nXj.S("Invalid date-part string.", new object[0]), new object[0]);
            }
        }
    }
}
