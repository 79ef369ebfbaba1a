using System;
using System.Globalization;

namespace SqlFunctions
{
    /// <summary>
    /// The SQL engine's date and time value. The Add methods change this value in place; ToUtcValue
    /// and ToOffsetBy return new values. The long constructor takes DateTime ticks (a TIME value
    /// arrives as the ticks of its TimeSpan). Parsing and formatting without a culture use the
    /// invariant culture.
    /// </summary>
    internal sealed class DateValue : IComparable
    {
        private DateTime value;

        public DateValue() : this(DateTime.Now)
        {
        }

        public DateValue(DateTime value)
        {
            this.value = value;
        }

        public DateValue(long ticks) : this(new DateTime(ticks))
        {
        }

        public DateValue(int year, int month, int day) : this(new DateTime(year, month, day))
        {
        }

        public DateValue(int year, int month, int day, int hour, int minute, int second)
            : this(new DateTime(year, month, day, hour, minute, second))
        {
        }

        public DateValue(int year, int month, int day, int hour, int minute, int second, int millisecond)
            : this(new DateTime(year, month, day, hour, minute, second, millisecond))
        {
        }

        public static DateValue CreateNow()
        {
            return new DateValue(DateTime.Now);
        }

        public static bool IsLeapYearChecked(int year)
        {
            return DateTime.IsLeapYear(year);
        }

        public static DateValue Parse(string text)
        {
            return ParseWithCulture(text, false, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With gmt set, a text without a zone is read as UTC and the result is in UTC.
        /// </summary>
        public static DateValue ParseWithCulture(string text, bool gmt, CultureInfo culture)
        {
            DateTimeStyles styles = gmt ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
            DateTime parsed;
            if (!DateTime.TryParse(text, culture ?? CultureInfo.InvariantCulture, styles, out parsed) && Utilities.IsAllDigits(text))
            {
                // A Windows file time, as Utilities.ParseDate reads one.
                DateTime fileTime = DateTime.FromFileTimeUtc(Utilities.ParseLong(text, 0L));
                return new DateValue(gmt ? fileTime : fileTime.ToLocalTime());
            }
            return new DateValue(DateTime.Parse(text, culture ?? CultureInfo.InvariantCulture, styles));
        }

        public static DateValue ParseExact(string text, string format)
        {
            return ParseExactWithFlag(text, format, false);
        }

        /// <summary>
        /// An empty format parses any form DateTime knows.
        /// </summary>
        public static DateValue ParseExactWithFlag(string text, string format, bool gmt)
        {
            if (string.IsNullOrEmpty(format))
                return ParseWithCulture(text, gmt, CultureInfo.InvariantCulture);
            DateTimeStyles styles = gmt ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
            return new DateValue(DateTime.ParseExact(text, format, CultureInfo.InvariantCulture, styles));
        }

        /// <summary>
        /// Parses with the first of the formats that fits; throws when none does.
        /// </summary>
        public DateValue ParseAnyOf(string text, string[] formats, bool gmt, bool allowWhite, bool allowInner, CultureInfo culture)
        {
            DateTimeStyles styles = gmt ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None;
            if (allowWhite)
                styles |= DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite;
            if (allowInner)
                styles |= DateTimeStyles.AllowInnerWhite;
            return new DateValue(DateTime.ParseExact(text, formats, culture ?? CultureInfo.InvariantCulture, styles));
        }

        public DateValue ParseAnyFormat(string text, bool gmt, CultureInfo culture)
        {
            return ParseWithCulture(text, gmt, culture);
        }

        public DateTime ToDateTime()
        {
            return value;
        }

        public long Ticks()
        {
            return value.Ticks;
        }

        public int Year()
        {
            return value.Year;
        }

        public int Month()
        {
            return value.Month;
        }

        public int Day()
        {
            return value.Day;
        }

        public int Hour()
        {
            return value.Hour;
        }

        public int Minute()
        {
            return value.Minute;
        }

        public int Second()
        {
            return value.Second;
        }

        public int Millisecond()
        {
            return value.Millisecond;
        }

        public int DayOfYear()
        {
            return value.DayOfYear;
        }

        /// <summary>
        /// 0 for Sunday through 6 for Saturday.
        /// </summary>
        public int DayOfWeekNumber()
        {
            return (int)value.DayOfWeek;
        }

        public int DaysInMonth()
        {
            return DateTime.DaysInMonth(value.Year, value.Month);
        }

        /// <summary>
        /// Weeks start on Sunday; the week holding January 1 is week 1.
        /// </summary>
        public int WeekOfYear()
        {
            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(value, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        }

        public void AddYears(int years)
        {
            value = value.AddYears(years);
        }

        public void AddMonths(int months)
        {
            value = value.AddMonths(months);
        }

        public void AddDays(int days)
        {
            value = value.AddDays(days);
        }

        public void AddHours(int hours)
        {
            value = value.AddHours(hours);
        }

        public void AddMinutes(int minutes)
        {
            value = value.AddMinutes(minutes);
        }

        public void AddSeconds(int seconds)
        {
            value = value.AddSeconds(seconds);
        }

        public void AddSecondsLong(long seconds)
        {
            value = value.AddTicks(seconds * TimeSpan.TicksPerSecond);
        }

        public void AddMilliseconds(long milliseconds)
        {
            value = value.AddTicks(milliseconds * TimeSpan.TicksPerMillisecond);
        }

        public void AddMillisecondsLong(long milliseconds)
        {
            AddMilliseconds(milliseconds);
        }

        public DateValue ToUtcValue()
        {
            return new DateValue(value.ToUniversalTime());
        }

        /// <summary>
        /// The value moved by the given offset, for a time read with a zone of that offset.
        /// </summary>
        public DateValue ToOffsetBy(int hours, int minutes, int seconds)
        {
            return new DateValue(value.Add(new TimeSpan(hours, minutes, seconds)));
        }

        /// <summary>
        /// This value minus the other one, in whole units: 0 days, 1 hours, 2 minutes, 3 seconds, 4
        /// milliseconds.
        /// </summary>
        public long DifferenceIn(DateValue other, int unit)
        {
            TimeSpan span = value - other.value;
            switch (unit) {
                case 0:
                    return (long)span.TotalDays;
                case 1:
                    return (long)span.TotalHours;
                case 2:
                    return (long)span.TotalMinutes;
                case 3:
                    return (long)span.TotalSeconds;
                default:
                    return (long)span.TotalMilliseconds;
            }
        }

        /// <summary>
        /// An empty format gives the engine's default form (Utilities.DateTimeFormat).
        /// </summary>
        public string Format(string format)
        {
            return FormatWithFlag(format, true);
        }

        /// <summary>
        /// invariant chooses the invariant culture over the current one.
        /// </summary>
        public string FormatWithFlag(string format, bool invariant)
        {
            if (string.IsNullOrEmpty(format))
                format = Utilities.DateTimeFormat;
            // A Windows file time and RFC 1123 are written in UTC, as Utilities.FormatDate writes them.
            if (format.ToLower().Equals("file") || format.Equals("r") || format.Equals("R"))
                return Utilities.FormatDate(value, format);
            return value.ToString(format, invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The value in the given culture's form, or the invariant one when invariant is set.
        /// </summary>
        public string FormatWith(string format, bool invariant, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(format))
                format = Utilities.DateTimeFormat;
            return value.ToString(format, invariant || culture == null ? CultureInfo.InvariantCulture : culture);
        }

        public int CompareTo(DateValue other)
        {
            return value.CompareTo(other.value);
        }

        public int CompareTo(object other)
        {
            if (other is DateValue)
                return CompareTo((DateValue)other);
            if (other is DateTime)
                return value.CompareTo((DateTime)other);
            throw new ArgumentException("other");
        }

        public bool EqualsValue(DateValue other)
        {
            return other != null && value == other.value;
        }

        public override bool Equals(object other)
        {
            return other is DateValue && EqualsValue((DateValue)other);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return Format(null);
        }
    }
}
