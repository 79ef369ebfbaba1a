/*
 * Holds one DateTime and converts it to and from text and Unix milliseconds. Parsing tries the
 * KnownFormats list with en-US format data. Through Parse, the result may be shifted by an hour
 * when the parsed date and the present disagree on daylight saving; ParseOrNull skips that shift.
 * Parse and format failures both become PgpException with code 202. The Add methods change the
 * held value in place and return the same object, so calls can be chained.
 */
using System;
using System.Globalization;
using Microsoft.Win32;

namespace Asn1Codec
{

	internal sealed class DateValue
	{
		/// <summary>
		/// Takes its value from TokenBuffer.CurrentTimestamp. Format and FormatDefault build a new
		/// instance this way on each call.
		/// </summary>
		public DateValue() : this(TokenBuffer.CurrentTimestamp(350, 277))
		{
		}

		public DateValue(DateTime e)
		{
			this.value = e;
		}

		public DateValue(string str) : this(DateValue.Parse(str))
		{
		}

		public DateValue(long millis)
		{
			DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			unixEpoch = unixEpoch.AddMilliseconds((double)millis);
			// Milliseconds are counted from midnight UTC at the epoch, so 86400000 lands one day
			// later. The sum then goes through MultipartFormRequest2.ToUtcTime.
			this.value = MultipartFormRequest2.ToUtcTime(ref unixEpoch, 705, '˄');
		}

		internal static object ParseOrNull(string str)
		{
			object result;
			try
			{
				// Returns a boxed DateTime, or null on any parse failure. Unlike Parse, it applies
				// no daylight saving shift.
				result = DateTime.ParseExact(str, DateValue.KnownFormats, DateValue.FormatInfo, DateTimeStyles.AllowWhiteSpaces);
			}
			catch
			{
				result = null;
			}
			return result;
		}

		private static bool IsZeroDate(DateTime f)
		{
			// ZeroDate is tick 0, the default DateTime. GetUtcOffsetHours uses this test to
			// substitute the current timestamp.
			bool result = XmlName.IsSameInstant(f, DateValue.ZeroDate, '¶', 229);
			return result;
		}

		public static string FormatDefault()
		{
			return new DateValue().FormatAs(DateValue.UsDateTimeFormat);
		}

		public static string Format(string e)
		{
			return new DateValue().FormatAs(e);
		}

		internal static DateTime Parse(string e)
		{
			// Always requests the daylight saving shift. ParseWithDst(str, false) gives the
			// unshifted parsed value.
			DateTime result = DateValue.ParseWithDst(e, true);
			return result;
		}

		internal static DateTime ParseWithDst(string str, bool convertTimeZone)
		{
			DateTime result = DateValue.ParseWithDaylight(str, DateValue.KnownFormats, convertTimeZone);
			return result;
		}

		internal static DateTime ParseWithDaylight(string str, string[] formats, bool convertTimeZone)
		{
			DateTime result;
			try
			{
				// The string matches if it fits any format in the array. AllowWhiteSpaces accepts
				// extra leading, trailing and inner spaces.
				DateTime dt = DateTime.ParseExact(str, formats, DateValue.FormatInfo, DateTimeStyles.AllowWhiteSpaces);
				if (convertTimeZone)
				{
					try
					{
						RegistryKey rk = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation", false);
						if (rk != null)
						{
							// A missing value reads as 0. A value that is not an int throws
							// InvalidCastException, which the empty catch below swallows, leaving
							// dt unshifted.
							bool autoDstDisabled = (int)rk.GetValue("DisableAutoDaylightTimeSet", 0) == 1;
							if (!autoDstDisabled)
							{
								TimeZone local = TimeZone.CurrentTimeZone;
								bool isDstDate = local.IsDaylightSavingTime(dt);
								// A date parsed during daylight saving while the present is in
								// standard time loses one hour, and the reverse case gains one.
								// When both agree, or the zone has no daylight saving, dt stays
								// unchanged.
								if (isDstDate && !local.IsDaylightSavingTime(TokenBuffer.CurrentTimestamp(737, 682)))
								{
									dt = SnppClient.AddHoursTo(ref dt, -1.0, 'ͧ', 870);
								}
								else if (!isDstDate && local.IsDaylightSavingTime(TokenBuffer.CurrentTimestamp(201, 130)))
								{
									dt = dt.AddHours(1.0);
								}
							}
							rk.Close();
						}
					}
					catch
					{
					}
				}
				result = dt;
			}
			catch (Exception)
			{
				// Every parse failure, including a null or empty string, surfaces as PgpException
				// 202, and the original exception is dropped.
				throw new PgpException(202, "Date string is in an unknown format.");
			}
			return result;
		}

		internal static string FormatWith(DateTime date, string format)
		{
			string result;
			try
			{
				// An invalid format string throws here and becomes PgpException 202.
				string text = date.ToString(format, DateValue.FormatInfo);
				result = PatternMatcher.B(text, "([+-]\\d\\d):(\\d\\d)", "$1$2") as string;
			}
			catch (Exception)
			{
				throw new PgpException(202, "Could not understand date format string.");
			}
			return result;
		}

		internal static string ParseToLocal(string str)
		{
			int oIndex = EntryAttributes.T<string>(str, '(', 729, 'ˀ');
			int cIndex = EntryAttributes.T<string>(str, ')', 529, 'Ȉ');
			if (oIndex > -1 && cIndex > oIndex)
			{
				// When oIndex is non-negative and cIndex lies past it, the text is rebuilt from
				// the part before oIndex and the part after cIndex. This drops a remark such as
				// "(UTC)" before parsing.
				str = AtomFeed.ConcatValues<string, string>(TextCodec3.SubstringRange(str, 0, oIndex), TextCodec3.SubstringFrom(str, cIndex + 1), 544, 537);
			}
			DateTime dt = DateValue.Parse(str);
			// ToLocalTime leaves a value of Local kind unchanged and treats an Unspecified or Utc
			// value as UTC before converting.
			dt = dt.ToLocalTime();
			string result = DateValue.FormatWith(dt, DateValue.UsDateTimeFormat);
			return result;
		}

		public static string FormatRfc()
		{
			return DateValue.Format(DateValue.Rfc1123Format);
		}

		public static string FormatCustom(string format)
		{
			string result = DateValue.Format(format);
			return result;
		}

		public static int GetUtcOffsetHours(DateTime f)
		{
			TimeZone tz = TimeZone.CurrentTimeZone;
			// A default DateTime is replaced by the current timestamp. Only the Hours part of the
			// offset is kept, so +05:30 gives 5 and -03:30 gives -3.
			int offset = TimeZoneOffsetReader.GetUtcOffsetSpan<TimeZone>(tz, DateValue.IsZeroDate(f) ? TokenBuffer.CurrentTimestamp(695, 764) : f, 'ʣ', 642).Hours;
			return offset;
		}

		public static DateValue Create()
		{
			return new DateValue();
		}

		public override string ToString()
		{
			string result = this.FormatAs(DateValue.UsDateTimeFormat);
			return result;
		}

		public string FormatAs(string str)
		{
			string result = DateValue.FormatWith(this.GetDate(), str);
			return result;
		}

		public DateTime GetDate()
		{
			DateTime result = this.value;
			return result;
		}

		public long ToUnixMilliseconds()
		{
			DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			// The held value goes through Rc4Unsupported.ConvertToUniversalTime before the elapsed
			// time from the epoch is measured. The cast drops any fraction of a millisecond.
			long result = (long)RsaKeyContainer.ComputeElapsed(Rc4Unsupported.ConvertToUniversalTime(ref this.value, '\u0003', 62), unixEpoch, 'χ', 997).TotalMilliseconds;
			return result;
		}

		public string FormatWithPattern(string format)
		{
			// Unlike FormatAs, this formats the value after Rc4Unsupported.ConvertToUniversalTime.
			string result = DateValue.FormatWith(Rc4Unsupported.ConvertToUniversalTime(ref this.value, '̓', 894), format);
			return result;
		}

		public int GetOffsetHours()
		{
			int result = DateValue.GetUtcOffsetHours(this.GetDate());
			return result;
		}

		public string GetOffsetText()
		{
			int offset = this.GetOffsetHours();
			// arg is the text of the absolute offset. The branches below only choose the sign and
			// whether a leading zero pads it to two digits.
			object arg = offset > 0 ? NumberBlock.ToStringValue<object, object>("", (object)offset, 796, 857) : NumberBlock.ToStringValue<object, object>("", (object)(-offset), 882, 823);
			string tzString;
			if (offset <= -10)
			{
				tzString = MessageBuilder.M<string, string, string>("-", arg as string, ":00", 383, 'Ğ');
			}
			else if (offset < 0)
			{
				tzString = MessageBuilder.M<string, string, string>("-0", (string)arg, ":00", 315, 'Ś');
			}
			else if (offset < 10)
			{
				// Offset 3 gives "+03:00", and offset 0 also takes this branch, giving "+00:00".
				// The minutes are always ":00" because only whole hours are known.
				tzString = "+0" + (arg as string) + ":00";
			}
			else
			{
				tzString = "+" + (arg as string) + ":00";
			}
			return tzString;
		}

		public int GetHour()
		{
			int result = DateFieldReaderB.K(ref this.value, 54, 'p');
			return result;
		}

		public int GetMinute()
		{
			int result = (int)DavResponseParser.ToDayOfWeek(ref this.value, 115, 'x');
			return result;
		}

		public int GetSecond()
		{
			int result = DateFieldReaderB.K(ref this.value, 183, 'ð');
			return result;
		}

		public int GetDay()
		{
			int result = CipherModeTransform.GetTimeComponent(ref this.value, 'ˠ', 'ˌ');
			return result;
		}

		public int GetMonth()
		{
			int result = CipherModeTransform.GetTimeComponent(ref this.value, 'z', 'V');
			return result;
		}

		public int GetYear()
		{
			int result = StreamAdapter.O(ref this.value, 140, 'Ù');
			return result;
		}

		public int GetDayOfWeek()
		{
			int result = KeyedCipherStage.ExtractMinute(ref this.value, 'ð', 'Ê');
			return result;
		}

		public int GetDayOfYear()
		{
			int result = CipherModeTransform.GetTimeComponent(ref this.value, '˪', 'ˁ');
			return result;
		}

		public int GetMillisecond()
		{
			int result = ArchiveCompressor.ExtractDateField(ref this.value, 'Ǉ', 'Ʒ');
			return result;
		}

		public int GetTicksPart()
		{
			int result = ArchiveCompressor.ExtractDateField(ref this.value, 'ʫ', '˄');
			return result;
		}

		public DateValue AddDays(int days)
		{
			// The new value is stored back into this object and the same instance is returned, so
			// chained calls all change one instance.
			this.value = ExportablePacket.Q(ref this.value, days, 'Ȏ', 'Ȗ');
			return this;
		}

		public DateValue AddHours(int hours)
		{
			this.value = SnppClient.AddHoursTo(ref this.value, hours, '͚', 859);
			return this;
		}

		public DateValue AddMilliseconds(long milliseconds)
		{
			this.value = TimeOffsetHelper.AddOffset(ref this.value, milliseconds, '˒', 'ʂ');
			return this;
		}

		public DateValue AddMonths(int months)
		{
			this.value = ListConverter.c(ref this.value, months, '΅', 977);
			return this;
		}

		public DateValue AddYears(int years)
		{
			this.value = MonthShifter.AddMonthsTo(ref this.value, years, 'Ē', 300);
			return this;
		}

		public DateValue AddMinutes(int minutes)
		{
			this.value = PathSegment.AddSecondsToDate(ref this.value, minutes, 411, 'Ƈ');
			return this;
		}

		public DateValue AddSeconds(int seconds)
		{
			// The int is widened to double. A result outside DateTime's range throws
			// ArgumentOutOfRangeException.
			this.value = this.value.AddSeconds((double)seconds);
			return this;
		}

		public int CompareDates(DateValue subtrahend)
		{
			// The sign follows DateTime.CompareTo on the raw ticks, so Kind is ignored. A null
			// argument throws.
			int result = this.GetDate().CompareTo(subtrahend.GetDate());
			return result;
		}

		static DateValue()
		{
			// ParseExact tries these formats. The single-letter entries are standard .NET
			// patterns, and the "zzz" entries expect an offset such as +05:00.
			string[] array = new string[28];
			array[0] = DateValue.Rfc1123ShortYearFormat;
			array[1] = DateValue.Rfc1123Format;
			array[2] = DateValue.RfcShortYearNoDayFormat;
			array[3] = DateValue.RfcNoDayFormat;
			array[4] = DateValue.UsDateTimeFormat;
			array[5] = "ddd, d MMM yy HH:mm:ss zz";
			array[6] = "ddd, d MMM yyyy HH:mm:ss zz";
			array[7] = DateValue.Rfc1123ShortYearFormat;
			array[8] = DateValue.Rfc1123Format;
			array[9] = "ddd, d MMM yy HH:mm:ss z";
			array[10] = "ddd, d MMM yyyy HH:mm:ss z";
			array[11] = "ddd, dd MMM yyyy HH:mm:ss 'GMT'";
			array[12] = "dddd, MMMM dd, yyyy h:mm:ss tt";
			array[13] = "dddd, MMMM dd yyyy h:mm tt";
			array[14] = "R";
			array[15] = "s";
			array[16] = "U";
			array[17] = "u";
			array[18] = "G";
			array[19] = "g";
			array[20] = "F";
			array[21] = "f";
			array[22] = "yyMMddHHmmssZ";
			array[23] = "yyyyMMddHHmmssZ";
			array[24] = "yyMMddHHmmsszzzz";
			array[25] = "yyyyMMddHHmmsszzzz";
			array[26] = "yyyyMMddHHmmssffff";
			array[27] = DateValue.DashedDateFormat;
			DateValue.KnownFormats = array;
			// Month and day names come from en-US, so parsing and formatting do not depend on the
			// machine's culture.
			DateValue.FormatInfo = SocketInterruptedException.GetDateTimeFormat<CultureInfo>(new CultureInfo("en-US"), 'Á', 219);
			DateValue.ZeroDate = new DateTime(0L);
		}

		public const string UsDateTimeFormat = "MM/dd/yyyy HH:mm:ss";

		public const string Rfc1123ShortYearFormat = "ddd, d MMM yy HH:mm:ss zzz";

		public const string Rfc1123Format = "ddd, d MMM yyyy HH:mm:ss zzz";

		public const string RfcShortYearNoDayFormat = "d MMM yy HH:mm:ss zzz";

		public const string RfcNoDayFormat = "d MMM yyyy HH:mm:ss zzz";

		public const string DashedDateFormat = "dd-MMM-yyyy HH:mm:ss";

		public const string CompactTimestampFormat = "yyyyMMddHHmmssffff";

		public const string IsoMillisecondFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

		/// <summary>
		/// This array is public and mutable, and ParseWithDst passes it on each call, so changing
		/// it alters every later Parse.
		/// </summary>
		public static string[] KnownFormats;

		private static DateTimeFormatInfo FormatInfo;

		private static DateTime ZeroDate;

		private DateTime value;

	}
}
