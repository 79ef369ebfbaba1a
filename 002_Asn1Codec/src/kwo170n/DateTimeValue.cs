/*
 * Wraps one mutable DateTime with helpers to parse, format, shift and compare it. Parsing goes
 * mostly through the three-argument Parse, which tries DateTime.ParseExact against a list of
 * formats under en-US names. It may then move the result by one hour for daylight saving. Date
 * formatting, w aside, goes through Format, which uses the same en-US names. The Add methods
 * change the stored value and return this, so chained calls and every other holder of the object
 * see the change. Most members with short names forward to the longer-named ones.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace kwo170n
{
    public sealed class EHa
    {
        private DateTime value;

        public const string DefaultFormat = "MM/dd/yyyy HH:mm:ss";

        public const string RfcShortYearFormat = "ddd, d MMM yy HH:mm:ss zzz";

        public const string RfcFormat = "ddd, d MMM yyyy HH:mm:ss zzz";

        public const string RfcShortYearNoWeekdayFormat = "d MMM yy HH:mm:ss zzz";

        public const string RfcNoWeekdayFormat = "d MMM yyyy HH:mm:ss zzz";

        public const string InternalDateFormat = "dd-MMM-yyyy HH:mm:ss";

        public const string CompactFormat = "yyyyMMddHHmmssffff";

        public const string IsoFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

        /// <summary>
        /// ParseExact accepts the first entry the text fits, and standard single-letter patterns
        /// such as "R" and "s" are expanded with the en-US FormatInfo. When the matched text
        /// carries an offset, as with zzz, ParseExact returns it converted to local time.
        /// </summary>
        public static string[] ParseFormats = new string[]
        {
            RfcShortYearFormat,
            RfcFormat,
            RfcShortYearNoWeekdayFormat,
            RfcNoWeekdayFormat,
            "MM/dd/yyyy HH:mm:ss",
            "ddd, d MMM yy HH:mm:ss zz",
            "ddd, d MMM yyyy HH:mm:ss zz",
            RfcShortYearFormat,
            RfcFormat,
            "ddd, d MMM yy HH:mm:ss z",
            "ddd, d MMM yyyy HH:mm:ss z",
            "ddd, dd MMM yyyy HH:mm:ss 'GMT'",
            "dddd, MMMM dd, yyyy h:mm:ss tt",
            "dddd, MMMM dd yyyy h:mm tt",
            "R",
            "s",
            "U",
            "u",
            "G",
            "g",
            "F",
            "f",
            "yyMMddHHmmssZ",
            "yyyyMMddHHmmssZ",
            "yyMMddHHmmsszzzz",
            "yyyyMMddHHmmsszzzz",
            "yyyyMMddHHmmssffff",
            "dd-MMM-yyyy HH:mm:ss"
        };

        /// <summary>
        /// Fixed en-US names keep the parsing and printing of day and month names independent of
        /// the current culture.
        /// </summary>
        private static DateTimeFormatInfo FormatInfo = new CultureInfo("en-US").DateTimeFormat;

        /// <summary>
        /// Zero ticks, the same as DateTime.MinValue; UtcOffsetHours treats a date equal to it as
        /// no date and uses the current time instead.
        /// </summary>
        private static DateTime EmptyDate = new DateTime(0L);


        /// <summary>
        /// Unlike Parse, this applies no daylight-saving shift and returns null instead of
        /// throwing; a success comes back as a boxed DateTime.
        /// </summary>
        internal static object ParseOrNull(string text)
        {
            object result;
            try
            {
                result = DateTime.ParseExact(text, ParseFormats, FormatInfo, DateTimeStyles.AllowWhiteSpaces);
            }
            catch
            {
                result = null;
            }
            return result;
        }

        private static bool IsEmpty(DateTime date)
        {
            return date == EmptyDate;
        }

        /// <summary>
        /// The current local time in the default MM/dd/yyyy HH:mm:ss format, produced through
        /// Format.
        /// </summary>
        public static string NowString()
        {
            return FormatNow("MM/dd/yyyy HH:mm:ss");
        }

        public static string FormatNow(string format)
        {
            IConvertible result = new EHa().ToString(format);
            return result as string;
        }

        /// <summary>
        /// The one-argument form always applies the daylight-saving shift.
        /// </summary>
        internal static DateTime Parse(string text)
        {
            DateTime result = Parse(text, true);
            return result;
        }

        internal static DateTime Parse(string text, bool adjustDaylightSaving)
        {
            DateTime result = Parse(text, ParseFormats, adjustDaylightSaving);
            return result;
        }

        internal static DateTime Parse(string text, string[] formats, bool adjustDaylightSaving)
        {
            DateTime parsed;
            try
            {
                parsed = DateTime.ParseExact(text, formats, FormatInfo, DateTimeStyles.AllowWhiteSpaces);
                if (adjustDaylightSaving)
                {
                    try
                    {
                        // The shift only happens when this registry key can be opened and
                        // DisableAutoDaylightTimeSet is not 1. Any failure on the way, such as no
                        // registry or a non-integer value, is swallowed and leaves parsed as
                        // ParseExact gave it.
                        object obj = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
                        if (obj != null)
                        {
                            TimeZone localTimeZone = TimeZone.CurrentTimeZone;
                            if ((int)((RegistryKey)obj).GetValue("DisableAutoDaylightTimeSet", 0) != 1)
                            {
                                // Moves the parsed time by an hour when it and the current moment
                                // fall on different sides of daylight saving. In a zone with
                                // summer time, a July 10:00 parsed during January becomes 09:00,
                                // and a January time parsed in July moves forward one hour.
                                if (localTimeZone.IsDaylightSavingTime(parsed) && !localTimeZone.IsDaylightSavingTime(DateTime.Now))
                                {
                                    parsed = parsed.AddHours(-1.0);
                                }
                                else if (!localTimeZone.IsDaylightSavingTime(parsed) && localTimeZone.IsDaylightSavingTime(DateTime.Now))
                                {
                                    parsed = parsed.AddHours(1.0);
                                }
                            }
                            ((RegistryKey)obj).Close();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception)
            {
                // Null text and format mismatches both surface as CodedException 202.
                throw new CodedException(202, "Date string is in an unknown format.");
            }
            return parsed;
        }

        /// <summary>
        /// Any failure here, including a bad format string, becomes CodedException 202.
        /// </summary>
        internal static string Format(DateTime date, string format)
        {
            IConvertible formatted;
            string result;
            try
            {
                formatted = date.ToString(format, FormatInfo);
                // The pattern and $1$2 replacement handed to Rjd.K target offsets written as sign,
                // two digits, colon, two digits, such as the +02:00 that zzz produces.
                result = Rjd.K((string)formatted, "([+-]\\d\\d):(\\d\\d)", "$1$2") as string;
            }
            catch (Exception)
            {
                throw new CodedException(202, "Could not understand date format string.");
            }
            return result;
        }

        /// <summary>
        /// If a '(' comes before a ')', the text is first rebuilt from the pieces TextByteUtil
        /// takes around those two indexes. The result is then parsed with the daylight-saving
        /// shift, moved to local time and written in the default format.
        /// </summary>
        internal static string ToLocalString(string text)
        {
            int open = text.IndexOf('(');
            int close = text.IndexOf(')');
            if (open > -1 && close > open)
            {
                text = TextByteUtil.Sk(text, 0, open) + TextByteUtil.BI(text, close + 1);
            }
            DateTime dateTime = Parse(text);
            dateTime = dateTime.ToLocalTime();
            IEquatable<string> equatable = Format(dateTime, "MM/dd/yyyy HH:mm:ss");
            return equatable as string;
        }

        public static string NowRfcString()
        {
            IConvertible result = FormatNow(RfcFormat);
            return result as string;
        }

        public static string NowString(string format)
        {
            IEquatable<string> result = FormatNow(format);
            return result as string;
        }

        public static int UtcOffsetHours(DateTime date)
        {
            TimeZone timeZone = TimeZone.CurrentTimeZone;
            // Only the whole-hour part of the offset is kept, so a +05:30 zone gives 5 and a
            // -03:30 zone gives -3.
            int hours = timeZone.GetUtcOffset(IsEmpty(date) ? DateTime.Now : date).Hours;
            return hours;
        }

        public static EHa Create()
        {
            EHa result = new EHa();
            return result;
        }

        public EHa() : this(DateTime.Now)
        {
        }

        public EHa(DateTime date)
        {
            value = date;
        }

        /// <summary>
        /// Goes through Parse, so the daylight-saving shift applies and unknown formats throw CodedException
        /// 202.
        /// </summary>
        public EHa(string text) : this(Parse(text))
        {
        }

        /// <summary>
        /// Milliseconds count from the Unix epoch in UTC, and the stored value is converted to
        /// local time, so 0 gives the epoch as a local clock reading.
        /// </summary>
        public EHa(long milliseconds)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            epoch = epoch.AddMilliseconds(milliseconds);
            value = epoch.ToLocalTime();
        }

        public override string ToString()
        {
            IEquatable<string> result = ToString("MM/dd/yyyy HH:mm:ss");
            return result as string;
        }

        public string ToString(string format)
        {
            IConvertible result = Format(GetDateTime(), format);
            return result as string;
        }

        public DateTime GetDateTime()
        {
            DateTime result = value;
            return result;
        }

        /// <summary>
        /// ToUniversalTime treats a value of unspecified kind as local before the difference is
        /// taken; fractions of a millisecond are truncated.
        /// </summary>
        public long ToUnixMilliseconds()
        {
            DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long result = (long)value.ToUniversalTime().Subtract(dateTime).TotalMilliseconds;
            return result;
        }

        /// <summary>
        /// Converts to UTC before formatting; a value of unspecified kind is treated as local.
        /// </summary>
        public string ToUniversalString(string format)
        {
            System.Collections.IEnumerable enumerable = Format(value.ToUniversalTime(), format);
            return enumerable as string;
        }

        public int UtcOffsetHours()
        {
            int result = UtcOffsetHours(GetDateTime());
            return result;
        }

        /// <summary>
        /// Builds a +hh:00 or -hh:00 string from whole hours only: -5 gives "-05:00", -11 gives
        /// "-11:00", 0 gives "+00:00" and 9 gives "+09:00". Minutes are always written as 00.
        /// </summary>
        public string UtcOffsetString()
        {
            int hours = UtcOffsetHours();
            IConvertible digits = ((hours > 0) ? hours.ToString() : (-hours).ToString());
            IConvertible result;

            object text;

            if (hours <= -10)
            {
                text = "-" + digits.ToString() + ":00";
            }
            else
            {
                if (hours < 0)
                {
                    text = "-0" + digits.ToString() + ":00";
                }
                else
                {
                    if (hours < 10)
                    {
                        text = "+0" + digits.ToString() + ":00";
                    }
                    else
                    {
                        text = "+" + digits.ToString() + ":00";
                    }
                }
            }
            result = (IConvertible)text;
            return result as string;
        }

        public int GetDay()
        {
            int day = value.Day;
            return day;
        }

        public int GetHour()
        {
            int hour = value.Hour;
            return hour;
        }

        /// <summary>
        /// ToLocalTime treats a value of unspecified kind as UTC, so for dates built from year,
        /// month and day numbers the local getters can differ from GetHour and the like.
        /// </summary>
        public int GetLocalHour()
        {
            int hour = value.ToLocalTime().Hour;
            return hour;
        }

        public int GetMinute()
        {
            int minute = value.Minute;
            return minute;
        }

        public int GetLocalMinute()
        {
            int minute = value.ToLocalTime().Minute;
            return minute;
        }

        public int GetMonth()
        {
            int month = value.Month;
            return month;
        }

        public int GetSecond()
        {
            int second = value.Second;
            return second;
        }

        public int GetYear()
        {
            int year = value.Year;
            return year;
        }

        public int GetLocalDay()
        {
            int day = value.ToLocalTime().Day;
            return day;
        }

        public int GetLocalMonth()
        {
            int month = value.ToLocalTime().Month;
            return month;
        }

        /// <summary>
        /// Changes this object in place rather than returning a new one.
        /// </summary>
        public EHa AddDays(int days)
        {
            value = value.AddDays((double)days);
            object result = this;
            return result as EHa;
        }

        public EHa AddHours(int hours)
        {
            value = value.AddHours((double)hours);
            object result = this;
            return result as EHa;
        }

        public EHa AddMilliseconds(long milliseconds)
        {
            value = value.AddMilliseconds((double)milliseconds);
            object result = this;
            return result as EHa;
        }

        public EHa AddMinutes(int minutes)
        {
            value = value.AddMinutes((double)minutes);
            object result = this;
            return result as EHa;
        }

        public EHa AddMonths(int months)
        {
            value = value.AddMonths(months);
            object result = this;
            return result as EHa;
        }

        public EHa AddSeconds(int seconds)
        {
            value = value.AddSeconds((double)seconds);
            object result = this;
            return result as EHa;
        }

        public EHa AddYears(int years)
        {
            value = value.AddYears(years);
            object result = this;
            return result as EHa;
        }

        /// <summary>
        /// DateTime.CompareTo compares ticks alone and ignores Kind, so a UTC value and a local
        /// value with the same clock reading compare equal.
        /// </summary>
        public int CompareTo(EHa other)
        {
            int result = GetDateTime().CompareTo(other.GetDateTime());
            return result;
        }

        /// <summary>
        /// These constructors leave the kind unspecified, which affects the local getters and
        /// ToUniversalTime.
        /// </summary>
        public EHa(int year, int month, int day, int hour, int minute, int second) : this(new DateTime(year, month, day, hour, minute, second))
        {
        }

        public EHa(int year, int month, int day, int hour, int minute, int second, int millisecond) : this(new DateTime(year, month, day, hour, minute, second, millisecond))
        {
        }

        public static EHa y()
        {
            return Create();
        }

        public static EHa f(string text)
        {
            return new EHa(text);
        }

        /// <summary>
        /// Parses against this single format, still with the daylight-saving shift, and throws
        /// CodedException 202 when the text does not fit.
        /// </summary>
        public static EHa u(string text, string format)
        {
            return new EHa(Parse(text, new string[] { format }, true));
        }

        public DateTime yI()
        {
            return GetDateTime();
        }

        public DateTime yF()
        {
            return GetDateTime();
        }

        /// <summary>
        /// The value in the given format; with isDateOnly, its date alone (time of day zero).
        /// </summary>
        public string w(string format, bool isDateOnly)
        {
            // This goes through DateTime.ToString with the current culture, not the en-US names or
            // the offset rewrite in Format.
            return (isDateOnly ? GetDateTime().Date : GetDateTime()).ToString(format);
        }

        public int ys()
        {
            return GetYear();
        }

        public int yP()
        {
            return GetMonth();
        }

        public int yn()
        {
            return GetDay();
        }

        public int yW()
        {
            return value.DayOfYear;
        }

        public DayOfWeek yU()
        {
            return value.DayOfWeek;
        }

        public int yj()
        {
            return GetHour();
        }

        public int yo()
        {
            return GetMinute();
        }

        public int yR()
        {
            return GetSecond();
        }

        public int yL()
        {
            return value.Millisecond;
        }

        public string lv(string format)
        {
            return ToString(format);
        }

        public EHa u(int days)
        {
            return AddDays(days);
        }

        public EHa a(int months)
        {
            return AddMonths(months);
        }

        public EHa lK(int years)
        {
            return AddYears(years);
        }

        public int lE(EHa other)
        {
            return CompareTo(other);
        }

        public EHa(int year, int month, int day) : this(new DateTime(year, month, day))
        {
        }

        public EHa Q(int hours)
        {
            return AddHours(hours);
        }

        public EHa J(int minutes)
        {
            return AddMinutes(minutes);
        }

        /// <summary>
        /// Takes a long, unlike AddSeconds.
        /// </summary>
        public EHa lf(long seconds)
        {
            value = value.AddSeconds(seconds);
            return this;
        }

        public EHa m(long milliseconds)
        {
            return AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Whole units from start to this date, truncated toward zero: unit 0 counts days, 1 hours,
        /// 2 minutes, 3 seconds and 4 milliseconds.
        /// </summary>
        public long g(EHa start, int unit)
        {
            // For example, from 10:00 to 09:30 the next day is 23.5 hours, so unit 1 gives 23 and
            // unit 0 gives 0. Any unit other than 0 to 3 falls into the milliseconds case.
            TimeSpan span = value - start.value;
            switch (unit)
            {
                case 0: return (long)span.TotalDays;
                case 1: return (long)span.TotalHours;
                case 2: return (long)span.TotalMinutes;
                case 3: return (long)span.TotalSeconds;
                default: return (long)span.TotalMilliseconds;
            }
        }
    }
}
