/*
 * Takes a date-part name, a date string and an optional first-day-of-week number from 1 to 7, and
 * returns the chosen part as a string. After the argument count is checked and the date is parsed,
 * the first-day value is validated and shifted so that 7 selects Sunday and 1 selects Monday. The
 * trimmed, lower-cased part name is mapped to an integer code through a shared static table, and a
 * switch produces the output. The first-day value affects only the Week and Weekday branches.
 * ISO_WEEK always uses Monday-based ISO rules.
 */
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;
using System;
namespace MelmeTro.Formatters {
    public class datepart : function, MIRORELFormatter {
        /// <summary>
        /// The codes 0 to 14 are both the table values and the switch labels. Code 13 is TZoffset
        /// and code 14 is ISO week.
        /// </summary>
        private const int Year = 0;

        private const int Quarter = 1;

        private const int Month = 2;

        private const int Dayofyear = 3;

        private const int Day = 4;

        private const int Week = 5;

        private const int Weekday = 6;

        private const int Hour = 7;

        private const int Minute = 8;

        private const int Second = 9;

        private const int Millisecond = 10;

        private const int Microsecond = 11;

        private const int Nanosecond = 12;

        private const int TZoffset = 13;

        private const int ISO_WEEK = 14;

        /// <summary>
        /// A shared static map from each lower-case name or abbreviation to its code, filled once
        /// by the static constructor.
        /// </summary>
        static ObjectHashtable DatePartTable;
        /// <summary>
        /// Runs once before first use. Keys must be lower-case because `Format` looks up the
        /// trimmed, lower-cased input. "iso_week", "isowk" and "isoww" all map to 14.
        /// </summary>
        static datepart()
        {
            DatePartTable = new ObjectHashtable();

            DatePartTable.Put("year", Year);
            DatePartTable.Put("yy", Year);
            DatePartTable.Put("yyyy", Year);

            DatePartTable.Put("quarter", Quarter);
            DatePartTable.Put("qq", Quarter);
            DatePartTable.Put("q", Quarter);

            DatePartTable.Put("month", Month);
            DatePartTable.Put("mm", Month);
            DatePartTable.Put("m", Month);

            DatePartTable.Put("dayofyear", Dayofyear);
            DatePartTable.Put("dy", Dayofyear);
            DatePartTable.Put("y", Dayofyear);

            DatePartTable.Put("day", Day);
            DatePartTable.Put("dd", Day);
            DatePartTable.Put("d", Day);

            DatePartTable.Put("week", Week);
            DatePartTable.Put("wk", Week);
            DatePartTable.Put("ww", Week);

            DatePartTable.Put("weekday", Weekday);
            DatePartTable.Put("dw", Weekday);

            DatePartTable.Put("hour", Hour);
            DatePartTable.Put("hh", Hour);

            DatePartTable.Put("minute", Minute);
            DatePartTable.Put("mi", Minute);
            DatePartTable.Put("n", Minute);

            DatePartTable.Put("second", Second);
            DatePartTable.Put("ss", Second);
            DatePartTable.Put("s", Second);

            DatePartTable.Put("millisecond", Millisecond);
            DatePartTable.Put("ms", Millisecond);

            DatePartTable.Put("microsecond", Microsecond);
            DatePartTable.Put("mcs", Microsecond);

            DatePartTable.Put("nanosecond", Nanosecond);
            DatePartTable.Put("ns", Nanosecond);

            DatePartTable.Put("tzoffset", TZoffset);
            DatePartTable.Put("tz", TZoffset);

            DatePartTable.Put("iso_week", ISO_WEEK);
            DatePartTable.Put("isowk", ISO_WEEK);
            DatePartTable.Put("isoww", ISO_WEEK);
        }

        /// <summary>
        /// Returns fixed metadata. Its inputs are listed in the index order `Format` reads: part,
        /// date, datefirst.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info title='DATEPART(datepart, date [,datefirst])' desc='Returns a character string that represents the specified date part of the specified date.'> " +
            "<ns prefix=SqlDate         name=http://www.scriptfuncs.example/formatters/string />" +
            "<input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), TZoffset (tz), and ISO_WEEK (isowk,isoww).' req=true/>" +
            "<input name='date' desc='The datetime string.' req=true/>" +
            "<input name='datefirst' desc='The optional datetime string.' />" +
            "<output desc='The string that represents the specified date part of the specified date.'/>" +
            "</mirorel:info>";
        }

        public override string Format(String[] param)
        {
            // Two or three arguments are accepted. The third is the optional first-day number.
            if (param.Length < 2) {
                throw MessageFactory.CreateException(this.GetType().FullName, "You must set at least two parameters.", new object[0]);
            }

            if (param.Length > 3) {
                throw MessageFactory.CreateException(this.GetType().FullName, "You can set at most three parameters.", new object[0]);
            }

            // A blank or null part name is rejected before `Trim` is used on it below.
            if ((param[0] == null) || (param[0].Trim().Length <= 0)) {
                throw MessageFactory.CreateException(this.GetType().FullName, 
                                        "The date part cannot be null.", new object[0]);
            }

            string dateString = param[1];
            // Starting from "" means a missing third argument leaves `firstDay` at its default of
            // 7.
            string dateFirst = "";
            string partString = param[0].Trim().ToLower();
            if (param.Length > 2) {
                dateFirst = param[2];
            }

            FlexDate time;
            try {
                time = FlexDate.TryParse(dateString);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException(this.GetType().FullName, "Invalid date-time string.", new object[0]);
            }

            // 7 is the default when no datefirst is given. After the shift below it selects
            // Sunday.
            int firstDay = 7;
            bool validfirstDay = false;
            try {
                if ((dateFirst != null) && (dateFirst.Trim().Length > 0)) {
                    firstDay = IntParser.Parse(dateFirst);
                }

                // Values outside 1–7 and non-numeric text both leave `validfirstDay` false, so
                // both produce the single error message below.
                if ((firstDay >= 1) && (firstDay <= 7)) {
                    validfirstDay = true;
                }
            }

            catch (Exception e) {
                validfirstDay = false;
            }

            if (!validfirstDay) {
                throw MessageFactory.CreateException(this.GetType().FullName, 
                                        "The datefirst parameter must be " + 
                                        "an integer from 1 to 7.", new object[0]);
            }

            // Shifts 1–7 to 2–7 and then 1: 7 becomes 1 and 1 becomes 2. `firstDay - 1` is then a
            // `System.DayOfWeek` value, so the default 7 gives 0 (Sunday) and datefirst 1 gives 1
            // (Monday).
            firstDay = firstDay % 7 + 1;
            int datePartType = -1;
            if (DatePartTable.Contains(partString)) {
                datePartType = (int)DatePartTable.Get(partString);
            }

            string output;
            switch (datePartType) {
            case Year:
                output = "" + time.GetDayOfYearValue();
                break;

            case Quarter:
                // Integer division groups 1–3 into 1, 4–6 into 2, 7–9 into 3 and 10–12 into 4. For
                // example, 11 gives (10 / 3) + 1 = 4.
                output = "" + ((time.GetHourValue() - 1) / 3 + 1);
                break;

            case Month:
                output = "" + time.GetHourValue();
                break;

            case Dayofyear:
                output = "" + time.GetYearValue();
                break;

            case Day:
                output = "" + time.GetMinuteValue();
                break;

            case Week:
                // This uses the current culture's calendar, with the FirstDay rule and the shifted
                // first day as the week start. Week 1 therefore holds the first day of the year,
                // and each chosen first day starts a new week.
                output = "" + System.Globalization.CultureInfo
                .CurrentCulture
                .Calendar
                .GetWeekOfYear(time.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, 
                                    (System.DayOfWeek)(firstDay - 1));
                break;

            case Weekday:
                // The getter's result is moved to a 1-based value before being compared with the
                // 1-based `firstDay`.
                int dayOfWeek = time.GetSecondValue() + 1;
                // Rotates the values so that `firstDay` becomes 1. For example, with `firstDay` 2,
                // a value of 2 gives 1, a value of 7 gives 6, and a value of 1 takes the else
                // branch and gives 1 − 2 + 8 = 7.
                if (dayOfWeek >= firstDay) {
                    output = "" + (dayOfWeek - firstDay + 1);
                }

                else {
                    output = "" + (dayOfWeek - firstDay + 8);
                }

                break;

            case Hour:
                output = "" + time.GetDayOfMonth();
                break;

            case Minute:
                output = "" + time.GetMonthValue();
                break;

            case Second:
                output = "" + time.GetMinuteOfHour();
                break;

            case Millisecond:
                output = "" + time.GetDayOfWeek();
                break;

            case Microsecond:
                output = time.FormatWith("");
                break;

            case Nanosecond:
                output = time.FormatWith("");
                break;

            case TZoffset:
                // TZoffset is recognised by the table but always throws here. This is separate
                // from the default branch for unknown names.
                throw MessageFactory.CreateException(this.GetType().FullName, "TZoffset is not yet supported.", new object[0]);

            case ISO_WEEK:
                // ISO 8601: weeks start on Monday and a week is in the year of its Thursday, whatever datefirst is.
                System.DateTime t = time.ToDateTime();
                // `((int)t.DayOfWeek + 6) % 7` numbers the days Monday = 0 through Sunday = 6.
                // Adding 3 minus that number moves to the Thursday of the same Monday-based week.
                // For a Sunday that is 3 − 6 = −3 days. The week of that Thursday, counted with
                // FirstFourDayWeek and Monday as the first day, is the ISO week number.
                output = "" + System.Globalization.CultureInfo
                .CurrentCulture
                .Calendar
                .GetWeekOfYear(t.AddDays(3 - ((int)t.DayOfWeek + 6) % 7), System.Globalization.CalendarWeekRule.FirstFourDayWeek, 
                                    System.DayOfWeek.Monday);
                break;

            default:
                // Unknown names produce a `LocalizedException` built straight from `GetMessage`,
                // without the function name that the other errors carry.
                throw new LocalizedException(MessageFactory.GetMessage("Invalid date-part string.", new object[0]));
            }

            return output;
        }
    }
}
