/*
 * Wraps a single DateTime, kept in holder.Timestamp, with parsing, formatting and arithmetic
 * helpers. Strings are parsed against ParseFormats using fixed en-US format info. ParseDateCore
 * can shift the result by an hour when the daylight-saving state of the parsed date differs from
 * that of the present moment, reading the Windows time-zone settings from the registry. All output
 * goes through FormatDate, which drops the colon from numeric offsets. The Add methods change the
 * instance in place and return it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed class DateValue
	{
		
		// MM/dd/yyyy HH:mm:ss        
		public const string UsFormat = "MM/dd/yyyy HH:mm:ss";
		
		public const string Rfc822ShortYearFormat = "ddd, d MMM yy HH:mm:ss zzz";
		
		public const string Rfc1123Format = "ddd, d MMM yyyy HH:mm:ss zzz";
		
		public const string Rfc822ShortFormat = "d MMM yy HH:mm:ss zzz";
		
		public const string Rfc822Format = "d MMM yyyy HH:mm:ss zzz";
		
		public const string DashedDateFormat = "dd-MMM-yyyy HH:mm:ss";
		
		public const string CompactTimestampFormat = "yyyyMMddHHmmssffff";
		public const string IsoUtcFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
		
		/// <summary>
		/// Candidate patterns for parsing. The single-letter entries are .NET standard format
		/// specifiers, expanded through the en-US formatInfo passed with them.
		/// </summary>
		public static string[] ParseFormats = new[] {
			Rfc822ShortYearFormat,
			Rfc1123Format,
			Rfc822ShortFormat,
			Rfc822Format,
			UsFormat,
			"ddd, d MMM yy HH:mm:ss zz",
			"ddd, d MMM yyyy HH:mm:ss zz",
			Rfc822ShortYearFormat,
			Rfc1123Format,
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
			DashedDateFormat};
		
		/// <summary>
		/// A fixed en-US culture keeps day and month names such as Tue and Jun in English whatever
		/// the machine culture is.
		/// </summary>
		private static DateTimeFormatInfo formatInfo = new CultureInfo("en-US").DateTimeFormat;
		
		/// <summary>
		/// Zero ticks, that is DateTime.MinValue. GetOffsetHoursFor treats this value as no date
		/// given.
		/// </summary>
		private static DateTime emptyDate = new DateTime(0);
		
		/// <summary>
		/// Uses the same ParseFormats list as ParseDate but applies no daylight-saving shift, and
		/// any failure yields null instead of an OpmlException.
		/// </summary>
		internal static Object ParseOrNull(string c)
		{
			try
			{
				return EvdeFen.Sql.SqlExpressionList.V<string, IFormatProvider>(c, ParseFormats, formatInfo, DateTimeStyles.AllowWhiteSpaces, 117, 62);
			}
			catch
			{
				return null;
			}
		}

		
		private static bool IsEmptyDate(DateTime c)
		{
			return Ripemd160Algorithm.n(c, emptyDate, 591, 'ț');
		}
		
		/// <summary>
		/// Builds a new instance from the current time and formats it with UsFormat.
		/// </summary>
		public static string FormatUs()
		{
			return FormatCurrent(UsFormat);
		}
		
		public static string FormatCurrent(string c)
		{
			return new DateValue().FormatPattern(c);
		}
		
		internal static DateTime ParseDate(string c)
		{
			return ParseDateLocal(c, true);
		}
		
		internal static DateTime ParseDateLocal(string c, bool e)
		{
			return ParseDateCore(c, ParseFormats, e);
		}
		

		/// <summary>
		/// Parses c against the patterns in e, and when j is true the result is then corrected for
		/// daylight saving. Any parse failure becomes OpmlException code 202, while failures during
		/// the correction are swallowed and leave the parsed value as it is.
		/// </summary>
		internal static DateTime ParseDateCore(string c, string[] e, bool j)
		{
			DateTime k;
			

			try
			{
				k = EvdeFen.Sql.SqlExpressionList.V<string, IFormatProvider>(c, e, formatInfo, DateTimeStyles.AllowWhiteSpaces, 158, 213);
				var next = !j;
				if (!next)
				{
					try
					{
						object timezonekey = DynamicTempItem.U<RegistryKey, string>(Microsoft.Win32.Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation", 'G', 39);
						next = timezonekey != null;
						if (next)
						{
							// A missing value defaults to 0, so the correction runs unless the
							// setting is explicitly 1.
							var disableAutoDST = (int)SysTablesEnumerable.t<object, RegistryKey, string>((RegistryKey)timezonekey, "DisableAutoDaylightTimeSet", (object)0, 512, 'Ȱ') == 1;
							next = disableAutoDST;
							if (!next)
							{
								object tz = TimeZoneCalls.B(6, 44);
								// If the parsed date is in daylight time but the present moment is
								// not, the date steps back by one unit; in the opposite case the
								// else branch adds one hour.
								next = MaxAggregate.IsDaylightSavingTime<TimeZone>((TimeZone)tz, k, '˗', '˲') && !MaxAggregate.IsDaylightSavingTime<TimeZone>((TimeZone)tz, DistinguishedNameWrapper.GetCurrentTime(156, 'Ô'), 'Ə', 'ƪ');
								if (next)
								{
									k = CipherBase.AddInterval(ref k, -1d, 309, 'ń');
								}
								else
								{
									next = !MaxAggregate.IsDaylightSavingTime<TimeZone>((TimeZone)tz, k, 'Č', 'ĩ') && MaxAggregate.IsDaylightSavingTime<TimeZone>((TimeZone)tz, DistinguishedNameWrapper.GetCurrentTime(661, '˝'), 'ɳ', 'ɖ');
									if (next)
									{
										k = k.AddHours(1.0);
									}
								}
							}
							((Microsoft.Win32.RegistryKey)timezonekey).Close();
						}
					}
					catch
					{
					}
				}
				return k;
			}
			catch (Exception)
			{
				throw new OpmlException(202, "Date string is in an unknown format.");
			}
		}
		
		/// <summary>
		/// Formats with en-US names, then rewrites every numeric offset of the form +05:30 as
		/// +0530, so a zzz offset of -07:00 ends up as -0700. Any error becomes OpmlException 202.
		/// </summary>
		internal static string FormatDate(DateTime c, string e)
		{
			object j;
			System.IComparable n;
			

			try
			{
				j = c.ToString(e, formatInfo);
				n = AlgorithmNameRegex.Replace((string)j, "([+-]\\d\\d):(\\d\\d)", "$1$2");
				return (string)n;
			}
			catch (Exception)
			{
				throw new OpmlException(202, "Could not understand date format string.");
			}
		}
		
		/// <summary>
		/// Removes a parenthesized part such as a trailing zone comment, keeping the text before
		/// '(' and after ')'. It then parses with the daylight-saving correction, converts to local
		/// time and formats with UsFormat.
		/// </summary>
		internal static string ParseAndFormatLocal(string c)
		{
			var op = ResponseState.FindCharIndex<string>(c, '(', 'ƅ', 'ƹ');
			var cp = ResponseState.FindCharIndex<string>(c, ')', 'Ā', 'ļ');
			if (op > -1 && cp > op)
			{
				c = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(BufferHelper.o(c, 0, op), BufferHelper.Substring2(c, cp + 1), 394, 'Ƴ');
			}
			DateTime dt = ParseDate(c);
			dt = dt.ToLocalTime();
			return FormatDate(dt, DateValue.UsFormat);
		}
		
		public static string FormatRfc()
		{
			IEnumerable<char> c = FormatCurrent(Rfc1123Format);
			return (object)c as string;
		}

		public static string FormatCustom(string c)
		{
			return FormatCurrent(c);
		}
		
		/// <summary>
		/// Uses the current time when c is the zero-tick date. Only the Hours part of the UTC
		/// offset is returned, so a +05:30 zone gives 5 and the minutes are dropped.
		/// </summary>
		public static int GetOffsetHoursFor(DateTime c)
		{
			object temp1 = TimeZoneCalls.B(66, 104);
			return EvdeFen.Functions.JSON_AVG.GetUtcOffsetSpan<TimeZone>(temp1 as TimeZone, IsEmptyDate(c) ? DistinguishedNameWrapper.GetCurrentTime(172, 'ä') : c, 364, 341).Hours;
		}
		
		public static DateValue CreateDefault()
		{
			return new DateValue();
		}
		
		
		public DateValue() : this(DistinguishedNameWrapper.GetCurrentTime(1016, 'ΰ'))
		{
		}

		/// <summary>
		/// Per-instance storage of the wrapped DateTime. Every getter reads it and every Add method
		/// overwrites it.
		/// </summary>
		private MelmeTro.ApiOps.GetProviderTables.TimestampHolder holder = new MelmeTro.ApiOps.GetProviderTables.TimestampHolder();
		
		public DateValue(System.DateTime c)
		{
			DateValue j = this;
			System.IFormattable e = c;
			j.holder.Timestamp = (System.DateTime)e;
		}
		
		/// <summary>
		/// Goes through ParseDate, so the daylight-saving correction applies and bad input throws
		/// OpmlException 202.
		/// </summary>
		public DateValue(string c) : this(ParseDate(c))
		{
		}
		
		/// <summary>
		/// e starts at the Unix epoch in UTC, and c is applied to it as milliseconds.
		/// </summary>
		public DateValue(long c)
		{
			System.DateTime e = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			e = AdapterSnapshot.AddMillisecondsSafe(ref e, c, 287, 277);
			DateValue k = this;
			System.DateTime j = AsymmetricKeyBase2.ParseUtcTime(ref e, '´', '´');
			k.holder.Timestamp = j;
		}
		
		public override string ToString()
		{
			return FormatPattern(DateValue.UsFormat);
		}
		
		public string FormatPattern(string c)
		{
			return FormatDate(GetDate(), c);
		}

		public DateTime GetDate()
		{
			return this.holder.Timestamp;
		}
		
		/// <summary>
		/// Elapsed time from the Unix epoch in UTC. The cast to long truncates toward zero, so
		/// 1500.9 ms gives 1500.
		/// </summary>
		public long ToUnixMilliseconds()
		{
			System.DateTime c = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
			return (long)PgpKeyRing.GetElapsedSpan(UniversalTimeCalls.O(ref this.holder.Timestamp, 695, 748), c, 131, 159).TotalMilliseconds;
		}
		
		/// <summary>
		/// Formats the value after passing it through UniversalTimeCalls.O, unlike FormatPattern,
		/// which formats the stored value unchanged.
		/// </summary>
		public string FormatRaw(string c)
		{
			return FormatDate(UniversalTimeCalls.O(ref this.holder.Timestamp, 3, 88), c);
		}
		
		public int GetOffsetHours()
		{
			return GetOffsetHoursFor(GetDate());
		}
		
		/// <summary>
		/// Builds a whole-hour offset from the absolute value held in e. For example, 5 gives
		/// +05:00, 0 gives +00:00, -3 gives -03:00 and -11 gives -11:00, and the minutes are always
		/// :00.
		/// </summary>
		public string GetOffsetString()
		{
			int c = GetOffsetHours();
			System.IComparable<string> e = c > 0 ? ColumnVisitor.ConcatToString<object, object>("", (object)c, 559, 611) : ColumnVisitor.ConcatToString<object, object>("", (object)(-c), 624, 572);
			System.ICloneable j;
			bool k = c > -10;
			if (!k)
			{
				j = MessageFormatter.y<string, string, string>("-", (e as string), ":00", 'W', 123);
			}
			else
			{
				k = c >= 0;
				if (!k)
				{
					j = MessageFormatter.y<string, string, string>("-0", (e as string), ":00", '̜', 816);
				}
				else
				{
					k = c >= 10;
					if (!k)
					{
						j = "+0" + (e as string) + ":00";
					}
					else
					{
						j = "+" + (e as string) + ":00";
					}
				}
			}
			return (string)j;
		}
		
		public int GetHour()
		{
			return DateHourPart.l(ref this.holder.Timestamp, 453, 'Ɖ');
		}
		
		public int GetDay()
		{
			return (int)VarAggregate.GetDayOfWeek(ref this.holder.Timestamp, 'ʙ', '˞');
		}
		
		public int GetMonth()
		{
			return SecureClient.GetDateField(ref this.holder.Timestamp, 47, 61);
		}
		
		public int GetYear()
		{
			return SecureClient.GetDateField(ref this.holder.Timestamp, 236, 255);
		}
		
		public int GetMinute()
		{
			return SecureClient.GetDateField(ref this.holder.Timestamp, 605, 590);
		}
		
		public int GetSecond()
		{
			return JoinHelpers.ReadMilliseconds(ref this.holder.Timestamp, 970, 'Ο');
		}
		
		public int GetMillisecond()
		{
			return SecureClient.GetDateField(ref this.holder.Timestamp, 556, 568);
		}
		
		public int GetDayOfYear()
		{
			return BearerAuthenticator.ReadDatePart(ref this.holder.Timestamp, 'N', 'o');
		}
		
		public int GetDayOfWeekIndex()
		{
			return BearerAuthenticator.ReadDatePart(ref this.holder.Timestamp, 'Ā', 'Ģ');
		}
		
		public int GetTicksPart()
		{
			return RequestData.GetYear(ref this.holder.Timestamp, 374, 'Ĕ');
		}
		
		/// <summary>
		/// Like the other Add methods, this changes this instance and returns it, so
		/// d.AddDays(1).AddHours(2) moves d itself rather than a copy.
		/// </summary>
		public DateValue AddDays(int c)
		{
			DateValue k = this;
			object e;
			System.DateTime j = CipherBase.AddInterval(ref this.holder.Timestamp, c, 733, 'ʯ');
			k.holder.Timestamp = j;
			e = this;
			return (DateValue)e;
		}
		
		public DateValue AddMonths(int c)
		{
			DateValue k = this;
			object e;
			System.DateTime j = CipherBase.AddInterval(ref this.holder.Timestamp, c, 992, 'Α');
			k.holder.Timestamp = j;
			e = this;
			return (DateValue)e;
		}
		
		public DateValue AddMilliseconds(long c)
		{
			DateValue k = this;
			object e;
			System.DateTime j = AdapterSnapshot.AddMillisecondsSafe(ref this.holder.Timestamp, c, 790, 796);
			k.holder.Timestamp = j;
			e = this;
			return (DateValue)e;
		}
		
		public DateValue AddYears(int c)
		{
			DateValue k = this;
			object e;
			System.DateTime j = Keccak256.AddInterval(ref this.holder.Timestamp, c, '.', 117);
			k.holder.Timestamp = j;
			e = this;
			return (DateValue)e;
		}
		
		public DateValue AddHours(int c)
		{
			DateValue k = this;
			object e;
			System.DateTime j = MelmeTro.FileOps.Create.AddMonthsTo(ref this.holder.Timestamp, c, 741, 691);
			k.holder.Timestamp = j;
			e = this;
			return e as DateValue;
		}
		
		public DateValue AddMinutes(int c)
		{
			DateValue k = this;
			object e;
			System.DateTime j = DateShifter.X(ref this.holder.Timestamp, c, 'ʗ', 'ˀ');
			k.holder.Timestamp = j;
			e = this;
			return e as DateValue;
		}
		
		public DateValue AddSeconds(int c)
		{
			DateValue k = this;
			object e;
			System.DateTime j = MiscCommand.AddYearsToDate(ref this.holder.Timestamp, c, 'ͬ', '͒');
			k.holder.Timestamp = j;
			e = this;
			return e as DateValue;
		}
		
		/// <summary>
		/// DateTime.CompareTo compares ticks only and ignores Kind. A null c throws
		/// NullReferenceException.
		/// </summary>
		public int CompareTo2(DateValue c)
		{
			return GetDate().CompareTo(c.GetDate());
		}
		static DateValue()
		{
		}
	}
}
