/*
 * Wraps one DateTime in a mutable value object that parses date strings against a fixed list of
 * en-US patterns, formats them with colon-free offsets, and exposes calendar fields and in-place
 * arithmetic. ParseDate, ParseDateWithZone and ParseDateWithFormats form one chain, and the last
 * step may shift the parsed value by an hour after a registry daylight-saving check. Every Get,
 * ToString and FormatWith result passes through FormatDateCompactOffset. The static constructor
 * fills KnownFormats and the en-US provider before any member runs. The same namespace also holds
 * AddressHelpers, which completes bare addresses with a domain part, and ContentBlock, a cloneable
 * holder of a label, a byte array and a flag.
 */
using Microsoft.Win32;
using static MelmeTro.ApiOps.GetProviderTables;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
namespace Asn1Codec
{
	internal sealed class DateTimeValue
	{
		public const string UsDateTimeFormat = "MM/dd/yyyy HH:mm:ss";

		public const string RfcDateTwoDigitYear = "ddd, d MMM yy HH:mm:ss zzz";

		public const string RfcDateFullYear = "ddd, d MMM yyyy HH:mm:ss zzz";

		public const string ShortRfcDateTwoDigitYear = "d MMM yy HH:mm:ss zzz";

		public const string ShortRfcDateFullYear = "d MMM yyyy HH:mm:ss zzz";

		public const string DashedDateTimeFormat = "dd-MMM-yyyy HH:mm:ss";

		public const string CompactFileTimeFormat = "yyyyMMddHHmmssffff";

		public const string IsoUtcMillisFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

		public static string[] KnownFormats;

		private static DateTimeFormatInfo DateTimeLangProvider;

		private static System.DateTime DT_MINVALUE;

		/// <summary>
		/// Returns a boxed DateTime, or null when any exception occurs, including a null string. No
		/// daylight-saving adjustment is applied here.
		/// </summary>
		internal static object ParseOrNull(string str)
		{
			try
			{
				return DateTime.ParseExact(str, KnownFormats, DateTimeLangProvider, DateTimeStyles.AllowWhiteSpaces);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Tick 0 marks a DateTime that was never set, so GetTimeZoneOffsetHours can swap in the
		/// current time.
		/// </summary>
		private static bool IsUnset(System.DateTime dt)
		{
			return dt == DT_MINVALUE;
		}

		public static string FormatNowUs()
		{
			return FormatNow("MM/dd/yyyy HH:mm:ss");
		}

		public static string FormatNow(string DateTimeFormat)
		{
			// Snapshots the local current time in a new instance and formats it through Get.
			return new DateTimeValue().Get(DateTimeFormat);
		}

		internal static System.DateTime ParseDate(string aString)
		{
			return ParseDateWithZone(aString, isOutput: true);
		}

		internal static DateTime ParseDateWithZone(string aString, bool isOutput)
		{
			return ParseDateWithFormats(aString, KnownFormats, isOutput);
		}

		internal static DateTime ParseDateWithFormats(string aString, string[] formats, bool isOutput)
		{
			try
			{
				// ParseExact accepts the first pattern in formats that matches. AllowWhiteSpaces
				// tolerates extra spaces around and inside the input.
				DateTime dateTime = DateTime.ParseExact(aString, formats, DateTimeLangProvider, DateTimeStyles.AllowWhiteSpaces);
				// The adjustment runs only when the registry key opens and
				// DisableAutoDaylightTimeSet is not 1. It compares the parsed moment's daylight
				// state with now: a summer date parsed in winter loses one hour, and a winter date
				// parsed in summer gains one. Any registry or cast failure is swallowed, so the
				// date stays unadjusted.
				if (isOutput)
				{
					try
					{
						RegistryKey obj2 = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
						if (obj2 != null)
						{
							bool obj = (int)obj2.GetValue("DisableAutoDaylightTimeSet", 0) == 1;
							if (!obj)
							{
								TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
								if (currentTimeZone.IsDaylightSavingTime(dateTime) && !currentTimeZone.IsDaylightSavingTime(DateTime.Now))
								{
									dateTime = dateTime.AddHours(-1.0);
								}
								else if (!currentTimeZone.IsDaylightSavingTime(dateTime) && currentTimeZone.IsDaylightSavingTime(DateTime.Now))
								{
									dateTime = dateTime.AddHours(1.0);
								}
							}
							obj2.Close();
						}
					} catch {
					}
				}
				return dateTime;
			}
			catch (Exception)
			{
				// Any parse failure, null input included, surfaces as MimeCodecException code 202,
				// and the original exception is discarded.
				throw new MimeCodecException(202, "Date string is in an unknown format.");
			}
		}

		internal static string FormatDateCompactOffset(DateTime dt, string format)
		{
			try
			{
				string obj = dt.ToString(format, DateTimeLangProvider);
				// Strips the colon from a signed offset, so "+05:30" becomes "+0530". Plain times
				// such as "12:30" stay intact because a sign must precede them.
				return Regex.Replace(obj, "([+-]\\d\\d):(\\d\\d)", "$1$2");
			}
			catch (Exception)
			{
				throw new MimeCodecException(202, "Could not understand date format string.");
			}
		}

		internal static string ParseToLocalString(string aString)
		{
			// Only the first '(' and the first ')' count. When ')' comes first or either is
			// missing, the string is parsed unchanged.
			int num = aString.IndexOf('(');
			int num2 = aString.IndexOf(')');
			DateTime now;
			object obj;
			if (num > -1 && num2 > num)
			{
				aString = ByteConverter.Substring(aString, 0, num) + ByteConverter.SubstringFrom(aString, num2 + 1);
			}
			// ParseDate applies the daylight-saving shift first. ToLocalTime then treats a value
			// of Unspecified kind as UTC and leaves a Local value as it is.
			now = ParseDate(aString);
			now = now.ToLocalTime();
			obj = FormatDateCompactOffset(now, "MM/dd/yyyy HH:mm:ss");
			return obj as string;
		}

		public static string FormatEmptyNow()
		{
			return FormatNow("");
		}

		public static string FormatNowCustom(string DateTimeFormat)
		{
			return FormatNow(DateTimeFormat);
		}

		public static int GetTimeZoneOffsetHours(System.DateTime dt)
		{
			TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
			// A default tick-0 value falls back to the current local time.
			System.DateTime item = IsUnset(dt) ? DateTime.Now : dt;
			// The Hours component truncates half-hour zones, so +05:30 yields 5 and -03:30 yields
			// -3.
			return currentTimeZone.GetUtcOffset(item).Hours;
		}

		public static DateTimeValue CreateNow()
		{
			return new DateTimeValue();
		}

		public DateTimeValue()
			: this(DateTime.Now)
		{
		}

		/// <summary>
		/// The Add methods write into this holder in place, so every reference to this instance
		/// sees the change.
		/// </summary>
		private TimestampHolder holder = new TimestampHolder();

		public DateTimeValue(System.DateTime aDateTime)
		{
			holder.Timestamp = aDateTime;
		}

		public DateTimeValue(string toDateTime)
			: this(ParseDate(toDateTime))
		{
		}

		/// <summary>
		/// Counts milliseconds from the Unix epoch in UTC and stores the result as local time. For
		/// example, 86400000 gives one day after the epoch, shown in the local zone.
		/// </summary>
		public DateTimeValue(long totalMiliseconds)
		{
			System.DateTime aStartTime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			aStartTime = aStartTime.AddMilliseconds(totalMiliseconds);
			holder.Timestamp = aStartTime.ToLocalTime();
		}

		public override string ToString()
		{
			return Get("MM/dd/yyyy HH:mm:ss");
		}

		public string Get(string DateTimeFormat)
		{
			return FormatDateCompactOffset(GetDateTime(), DateTimeFormat);
		}

		public System.DateTime GetDateTime()
		{
			return holder.Timestamp;
		}

		public long GetUnixMilliseconds()
		{
			System.DateTime startTime = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// Inverse of the long constructor. The cast to long drops fractional milliseconds.
			return (long)(holder.Timestamp.ToUniversalTime() - startTime).TotalMilliseconds;
		}

		public string FormatWith(string DateTimeFormat)
		{
			// Unlike Get, this converts to UTC before formatting, so zone specifiers show the UTC
			// offset.
			return FormatDateCompactOffset(holder.Timestamp.ToUniversalTime(), DateTimeFormat);
		}

		public int GetOffsetHours()
		{
			return GetTimeZoneOffsetHours(GetDateTime());
		}

		public string GetOffsetString()
		{
			int num = GetOffsetHours();
			// obj holds the absolute hour count. Traces: -5 gives "-05:00", 0 gives "+00:00", 9
			// gives "+09:00", 10 gives "+10:00" and -11 gives "-11:00".
			object obj = (num > 0) ? ("" + num) : ("" + -num);
			return ((num > -10) ? ((num >= 0) ? ((num >= 10) ? ("+" + (string)obj + ":00") : ("+0" + (string)obj + ":00")) : ("-0" + (string)obj + ":00")) : ("-" + (string)obj + ":00"));
		}

		public int GetDayOfYear()
		{
			return holder.Timestamp.DayOfYear;
		}

		public int GetWeekOfYear()
		{
			// Uses the en-US week rule and first weekday, so the result does not depend on the
			// machine culture.
			return DateTimeLangProvider.Calendar.GetWeekOfYear(holder.Timestamp, DateTimeLangProvider.CalendarWeekRule, DateTimeLangProvider.FirstDayOfWeek);
		}

		public int GetMonth()
		{
			return holder.Timestamp.Month;
		}

		public int GetDayOfWeek()
		{
			// Casts the enum, so Sunday is 0 and Saturday is 6.
			return (int)holder.Timestamp.DayOfWeek;
		}

		public int GetDayOfMonth()
		{
			return holder.Timestamp.Day;
		}

		public int GetYear()
		{
			return holder.Timestamp.Year;
		}

		public int GetHour()
		{
			return holder.Timestamp.Hour;
		}

		public int GetMinute()
		{
			return holder.Timestamp.Minute;
		}

		public int GetSecond()
		{
			return holder.Timestamp.Second;
		}

		public int GetMillisecond()
		{
			return holder.Timestamp.Millisecond;
		}

		/// <summary>
		/// This and the other Add methods mutate this instance and return it for chaining rather
		/// than returning a copy. Results outside the DateTime range throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public DateTimeValue AddDays(int i)
		{
			DateTimeValue nA = this;

			object result;

			nA.holder.Timestamp = holder.Timestamp.AddDays(i);

			result = this;
			return result as DateTimeValue;
		}

		public DateTimeValue AddMilliseconds(long i)
		{
			DateTimeValue nA = this;

			object result;

			nA.holder.Timestamp = holder.Timestamp.AddMilliseconds(i);

			result = this;
			return result as DateTimeValue;
		}

		public DateTimeValue AddSeconds(int i)
		{
			DateTimeValue nA = this;

			object result;

			nA.holder.Timestamp = holder.Timestamp.AddSeconds(i);

			result = this;
			return result as DateTimeValue;
		}

		public DateTimeValue AddMonths(int i)
		{
			DateTimeValue nA = this;

			object result;

			// AddMonths clamps the day, so day 31 plus one month lands on the last day of a
			// shorter month.
			nA.holder.Timestamp = holder.Timestamp.AddMonths(i);

			result = this;
			return result as DateTimeValue;
		}

		public DateTimeValue AddYears(int i)
		{
			DateTimeValue nA = this;

			object result;

			nA.holder.Timestamp = holder.Timestamp.AddYears(i);

			result = this;
			return result as DateTimeValue;
		}

		public DateTimeValue AddHours(int i)
		{
			DateTimeValue nA = this;

			object result;

			nA.holder.Timestamp = holder.Timestamp.AddHours(i);

			result = this;
			return result as DateTimeValue;
		}

		public DateTimeValue AddMinutes(int i)
		{
			DateTimeValue nA = this;

			object result;

			nA.holder.Timestamp = holder.Timestamp.AddMinutes(i);

			result = this;
			return result as DateTimeValue;
		}

		/// <summary>
		/// Compares raw ticks without regard to DateTimeKind, and a null argument throws.
		/// </summary>
		public int CompareWith(DateTimeValue b)
		{
			return GetDateTime().CompareTo(b.GetDateTime());
		}

		static DateTimeValue()
		{
			// Order sets which pattern wins when more than one could match. The repeated entries
			// change nothing, and the single letters are .NET standard format specifiers.
			KnownFormats = new string[28]
			{
				"ddd, d MMM yy HH:mm:ss zzz",
				"ddd, d MMM yyyy HH:mm:ss zzz",
				"d MMM yy HH:mm:ss zzz",
				"d MMM yyyy HH:mm:ss zzz",
				"MM/dd/yyyy HH:mm:ss",
				"ddd, d MMM yy HH:mm:ss zz",
				"ddd, d MMM yyyy HH:mm:ss zz",
				"ddd, d MMM yy HH:mm:ss zzz",
				"ddd, d MMM yyyy HH:mm:ss zzz",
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
			// A fixed en-US culture keeps month and day names and the AM/PM designator parseable
			// regardless of the current culture.
			DateTimeLangProvider = new CultureInfo("en-US").DateTimeFormat;
			// Tick 0 equals DateTime.MinValue.
			DT_MINVALUE = new System.DateTime(0L);
		}
	}

	#region Class AddressHelpers

	internal sealed class AddressHelpers
	{
		public static string DeriveKeyText(EmptyByteArrays source)
		{
			return DeriveKey(source, 6);
		}

		public static string DeriveKey(EmptyByteArrays source, int length)
		{
			// Mixes Clock.F() with the hash codes of source and a new object, so two calls need
			// not produce the same text.
			long num = Clock.F() + (long)source.GetHashCode() + (long)new object().GetHashCode();

			byte[] bytes = PemEncodingHelper.EncodeAsciiOrLatin("" + source.GetHashCode() + num);

			return PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.RunTransformAll(8, PemEncodingHelper.RunTransformAll(length, bytes)));
		}

		public static string NormalizeAddress(string input, string noname)
		{
			// Narrows noname to the text between its first '<' and the next '>', or to the end
			// when no '>' follows.
			if (noname.IndexOf("<", StringComparison.Ordinal) >= 0)
			{
				int num = noname.IndexOf("<", StringComparison.Ordinal) + 1;
				if (num > 0)
				{
					int num2 = noname.IndexOf(">", num, StringComparison.Ordinal);
					noname = ((num2 > num) ? ByteConverter.Substring(noname, num, num2) : ByteConverter.SubstringFrom(noname, num));
				}
			}
			// Only an input without '@' is completed. For example, input "user" with noname "Name
			// <x@host>" narrows to "x@host", then to "@host", and yields "user@host".
			if (input.IndexOf("@", StringComparison.Ordinal) < 0)
			{
				int num3 = noname.IndexOf("@", StringComparison.Ordinal);
				// An '@' at index 0 counts as absent, so another '@' is prefixed in that case too.
				if (num3 > 0)
				{
					noname = ByteConverter.SubstringFrom(noname, num3);
				}
				else
				{
					noname = "@" + noname;
				}
				// Skips the append when input already contains the domain part.
				if (input.IndexOf(noname, StringComparison.Ordinal) < 0)
				{
					input += noname;
				}
			}
			return input;
		}
	}

	#endregion

	#region Class ContentBlock

	internal sealed class ContentBlock : ProtocolBase
	{
		private bool simple;

		/// <summary>
		/// The constructor stores data as the caller's array itself, whereas SetData passes through
		/// CloneBytes.
		/// </summary>
		public ContentBlock(string mimeType, byte[] data, bool simple)
		{
			Label = "";
			HeaderBytesField = new byte[0];
			this.simple = false;
			this.Label = mimeType;
			HeaderBytesField = data;
			this.simple = simple;
		}

		public string GetText()
		{
			return Label;
		}

		public byte[] GetData()
		{
			return HeaderBytesField;
		}

		/// <summary>
		/// Returns the flag given to the constructor, which starts false until the constructor
		/// assigns it.
		/// </summary>
		public bool HasEncryption()
		{
			return simple;
		}

		public void SetData(byte[] data)
		{
			HeaderBytesField = PemEncodingHelper.CloneBytes(data);
		}

		public override object Clone()
		{
			// MemberwiseClone is shallow, so the clone and the original share the same byte array.
			return MemberwiseClone();
		}
	}
	#endregion
}
