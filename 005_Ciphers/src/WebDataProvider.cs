/*
 * Parses and formats dates against a fixed set of en-US patterns and wraps one DateTime in a
 * mutable object whose add methods change it in place. It also builds short tokens from a tick
 * count and hashes, completes bare mail addresses with the sender's domain, and holds a named byte
 * payload with a flag. Date parsing flows from ParseDate through ParseDateOptionalZone into
 * ParseDateWithFormats. That last method may shift the result by an hour near a daylight-saving
 * change. Parse and format failures both surface as CodecException with code 202.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Net;
using System.Web;
using System.Runtime.Serialization;
using System.Security.Cryptography.X509Certificates;
using MelmeTro;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
  internal sealed class RssDate
  {
    public const String UsDateTimeFormat = "MM/dd/yyyy HH:mm:ss";
    public const String Rfc822ShortYearFormat = "ddd, d MMM yy HH:mm:ss zzz";
    public const String Rfc822ZoneFormat = "ddd, d MMM yyyy HH:mm:ss zzz";
    public const String Rfc822ShortYearNoDayFormat = "d MMM yy HH:mm:ss zzz";
    public const String Rfc822LongYearFormat = "d MMM yyyy HH:mm:ss zzz";
    public const String DashedDateFormat = "dd-MMM-yyyy HH:mm:ss";
    public const String CompactTimestampFormat = "yyyyMMddHHmmssffff";
    public const String IsoUtcFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";
    /// <summary>
    /// ParseExact accepts the text if any entry matches. The single-letter entries are standard
    /// .NET patterns, resolved through FormatInfo.
    /// </summary>
    public static String[] DateFormats = new String[] { Rfc822ShortYearFormat, "ddd, d MMM yyyy HH:mm:ss zzz", "d MMM yy HH:mm:ss zzz", "d MMM yyyy HH:mm:ss zzz", "MM/dd/yyyy HH:mm:ss", "ddd, d MMM yy HH:mm:ss zz", "ddd, d MMM yyyy HH:mm:ss zz", Rfc822ShortYearFormat, "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yy HH:mm:ss z", "ddd, d MMM yyyy HH:mm:ss z", "ddd, dd MMM yyyy HH:mm:ss 'GMT'", "dddd, MMMM dd, yyyy h:mm:ss tt", "dddd, MMMM dd yyyy h:mm tt", "R", "s", "U", "u", "G", "g", "F", "f", "yyMMddHHmmssZ", "yyyyMMddHHmmssZ", "yyMMddHHmmsszzzz", "yyyyMMddHHmmsszzzz", "yyyyMMddHHmmssffff", "dd-MMM-yyyy HH:mm:ss" };
    /// <summary>
    /// A fixed en-US culture keeps month and day names, and the meaning of the standard patterns,
    /// the same on every machine.
    /// </summary>
    static private DateTimeFormatInfo FormatInfo = new CultureInfo("en-US").DateTimeFormat;
    /// <summary>
    /// Zero ticks marks an unset date. GetLocalOffsetHours substitutes the current time when it
    /// sees this value.
    /// </summary>
    static private DateTime EmptyDate = new DateTime(0);
    private DateTime value;
    /// <summary>
    /// Unlike ParseDate, this returns a boxed DateTime or null, does no daylight adjustment and
    /// swallows every exception.
    /// </summary>
    internal static object ParseOrNull(string text) { try { return DateTime.ParseExact(text, DateFormats, FormatInfo, DateTimeStyles.AllowWhiteSpaces); } catch { return null; } }
    static private bool IsEmpty(DateTime date) { bool rv = date == EmptyDate; return rv; }
    public static string GetUsFormat() { string rval = FormatDefaultDate("MM/dd/yyyy HH:mm:ss"); return rval; }
    /// <summary>
    /// The new RssDate holds DateTime.Now, so this formats the current local time.
    /// </summary>
    public static string FormatDefaultDate(string format) { string rval = (new RssDate()).FormatAs(format) as string; return rval; }
    internal static DateTime ParseDate(string text) { DateTime rv = ParseDateOptionalZone(text, true); return rv; }
    internal static DateTime ParseDateOptionalZone(string text, bool adjustDaylight) { DateTime rv = ParseDateWithFormats(text, DateFormats, adjustDaylight); return rv; }
    internal static DateTime ParseDateWithFormats(string text, string[] formats, bool adjustDaylight)
    {
      try
      {
        DateTime parsed = DateTime.ParseExact(text, formats, FormatInfo, DateTimeStyles.AllowWhiteSpaces);
        if (adjustDaylight)
        {
          try
          {
            Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
            if (key is Microsoft.Win32.RegistryKey)
            {
              // A value of 1 means automatic daylight adjustment is off, and the parsed time is
              // kept as it is. A missing value defaults to 0, which allows the adjustment.
              bool disabled = ((int)key.GetValue("DisableAutoDaylightTimeSet", 0)) == 1;
              if (!disabled)
              {
                TimeZone zone = TimeZone.CurrentTimeZone;
                // This catches times on the daylight side of a transition hour. For example, if
                // 03:20 counts as daylight time and 02:20 does not, the result becomes 02:20. The
                // else branch moves a time forward by one hour in the mirrored case.
                if (zone.IsDaylightSavingTime(parsed) && !zone.IsDaylightSavingTime(parsed.AddHours(-1)))
                {
                  parsed = parsed.AddHours(-1);
                }
                else if (!zone.IsDaylightSavingTime(parsed) && zone.IsDaylightSavingTime(parsed.AddHours(1)))
                {
                  parsed = parsed.AddHours(1);
                }
              }
              key.Close();
            }
          }
          catch
          {
          }
        }
        return parsed;
      }
      catch (Exception)
      {
        // Every parse error is replaced by code 202 and the original exception is discarded,
        // including the one for null text.
        throw new CodecException(202, "Date string is in an unknown format.");
      }
    }
    internal static string FormatDate(DateTime date, string format)
    {
      try
      {
        string text = date.ToString(format, FormatInfo as IFormatProvider);
        // The "zzz" specifier emits a colon in the offset. This strips it, so "+05:30" becomes
        // "+0530".
        return Regex.Replace(text, "([+-]\\d\\d):(\\d\\d)", "$1$2") as string;
      }
      catch (Exception)
      {
        // A bad format string gets the same code 202 as a bad date string, so callers cannot tell
        // the two failures apart.
        throw new CodecException(202, "Could not understand date format string.");
      }
    }
    internal static string NormalizeDateString(string text)
    {
      // Only the first parenthesised span is removed. For example, "Tue, 3 Jun 2008 11:05:30 +0000
      // (UTC)" loses " (UTC)" apart from its leading space, and AllowWhiteSpaces tolerates the
      // trailing blank. If ')' comes before '(', nothing is removed.
      int open = text.IndexOf('(');
      int close = text.IndexOf(')');
      if (open > -1 && close > open)
      {
        text = text.Substring(0, open) + text.Substring(close + 1);
      }
      DateTime date = ParseDate(text);
      // A text parsed without an offset has Unspecified kind, and ToLocalTime treats that as UTC
      // and shifts it.
      date = date.ToLocalTime();
      return FormatDate(date, "MM/dd/yyyy HH:mm:ss") as string;
    }
    public static string FormatEmpty() { string rval = FormatDefaultDate("") as string; return rval; }
    public static string FormatAsString(string format) { string rval = FormatDefaultDate(format) as string; return rval; }
    /// <summary>
    /// The .Hours component drops minutes, so a +05:30 zone yields 5.
    /// </summary>
    public static int GetLocalOffsetHours(DateTime date) { int rv = TimeZone.CurrentTimeZone.GetUtcOffset(IsEmpty(date) ? DateTime.Now : date).Hours; return rv; }
    public static RssDate Create() { RssDate rval = new RssDate(); return rval; }
    public RssDate() : this(DateTime.Now) { }
    public RssDate(DateTime date) { value = date; }
    /// <summary>
    /// Unparsable text throws CodecException from ParseDate.
    /// </summary>
    public RssDate(string text) : this(ParseDate(text)) { }
    public RssDate(Int64 milliseconds)
    {
      // The epoch is built with UTC kind. The millisecond count and the local conversion are then
      // applied by the helper calls that follow.
      DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      epoch = HtmlResponseWriter.OffsetTime(ref epoch, milliseconds, 'ͥ', '͓');
      value = AesKeyDeriver.ToLocalTimeValue(ref epoch, 'θ', 'ϧ');
    }
    public override String ToString() { String rval = FormatAs("MM/dd/yyyy HH:mm:ss") as string; return rval; }
    public string FormatAs(string format) { string rval = FormatDate(ToDateTime(), format) as string; return rval; }
    public DateTime ToDateTime() { DateTime rv = value; return rv; }
    /// <summary>
    /// The stored value passes through a helper before the UTC epoch is subtracted. The cast
    /// truncates fractional milliseconds.
    /// </summary>
    public Int64 ToUnixMilliseconds() { DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); Int64 rv = (Int64)(FeedHelpers.ToUtcOrDefault(ref value, 699, 'ʽ').Subtract(epoch)).TotalMilliseconds; return rv; }
    public string FormatWith(string format) { string rv = FormatDate(FeedHelpers.ToUtcOrDefault(ref value, 992, 'Ϧ'), format); return rv; }
    public int GetOffsetHours() { int rv = GetLocalOffsetHours(this.ToDateTime()); return rv; }
    /// <summary>
    /// Only whole hours are used, so minutes are always ":00". Worked examples: -5 gives "5" and
    /// then "-05:00"; -11 gives "-11:00"; 0 gives "+00:00"; 12 gives "+12:00".
    /// </summary>
    public String GetOffsetString() { int hours = GetOffsetHours(); String rval = hours > 0 ? "" + hours : "" + (-hours); if (hours <= -10) { rval = "-" + rval + ":00"; } else if (hours < 0) { rval = "-0" + rval + ":00"; } else if (hours < 10) { rval = "+0" + rval + ":00"; } else { rval = "+" + rval + ":00"; } return rval; }
    /// <summary>
    /// Each accessor passes the stored value by reference to a helper and returns that helper's int
    /// result unchanged.
    /// </summary>
    public int GetDayOfMonth() { int rval = NameValueAttribute.ExtractDay(ref value, 575, 576); return rval; }
    public int GetHour() { int rval = (int)FeedSource.GetDayOfWeek(ref value, 'Ð', 160); return rval; }
    public int GetMinute() { int rval = Cookie.GetDayOfYearCode(ref value, 339, 383); return rval; }
    public int GetSecond() { int rval = ChaCha20Algorithm.ExtractSecond(ref value, 'ω', 'Ϙ'); return rval; }
    public int GetDayOfWeek() { int rval = ChaCha20Algorithm.ExtractSecond(ref value, '÷', 'æ'); return rval; }
    public int GetYear() { int rval = ContinueHandler.GetMillisecond(ref value, 982, 916); return rval; }
    public int GetMillisecond() { int rval = Yxd.s(ref value, 'ϩ', 945); return rval; }
    public int GetDayOfYear() { int rval = FrameDecoder.GetMonth(ref value, 544, 'ɔ'); return rval; }
    public int GetMonth() { int rval = ChaCha20Algorithm.ExtractSecond(ref value, 'ˇ', '˕'); return rval; }
    public int GetWeekOfYear() { int rval = SignerInfoSequence.ReadYear(ref value, 814, '\u0378'); return rval; }
    /// <summary>
    /// The add methods overwrite value and return this same instance. Chained calls therefore
    /// accumulate, and every holder of the instance sees the change.
    /// </summary>
    public RssDate AddDays(int days) { value = FirewallSettings.ComputeExpiry(ref value, days, 845, 894); return this as RssDate; }
    public RssDate AddMonths(int months) { value = CounterCipherWithTime.OffsetTime(ref value, months, 'Ͳ', 768); return this as RssDate; }
    public RssDate AddMilliseconds(Int64 milliseconds) { value = HtmlResponseWriter.OffsetTime(ref value, milliseconds, 'ϙ', 'ϯ'); return this as RssDate; }
    public RssDate AddYears(int years) { value = CounterCipherWithTime.OffsetTime(ref value, years, 'ˇ', 692); return this as RssDate; }
    public RssDate AddMinutes(int minutes) { value = AsyncResult.AdvanceDate(ref value, minutes, 'Ļ', 323); return this as RssDate; }
    public RssDate AddHoursValue(int hours) { value = FirewallSettings.ComputeExpiry(ref value, hours, 454, 498); return (this as RssDate); }
    public RssDate AddSecondsValue(int seconds) { value = AsyncResult.AdvanceDate(ref value, seconds, 'ͽ', 772); return (this as RssDate); }
    /// <summary>
    /// This returns negative, zero or positive. A null other throws NullReferenceException, and
    /// DateTime.CompareTo compares ticks without regard to Kind.
    /// </summary>
    public int CompareTo2(RssDate other) { int rval = this.ToDateTime().CompareTo(other.ToDateTime()); return rval; }
  }
}
namespace Ciphers
{
  internal sealed class StringTokens
  {
    /// <summary>
    /// Six is the default token length.
    /// </summary>
    public static string CreateToken(CryptoProviderBase provider) { string rval = CreateTokenOfLength(provider, 6) as string; return rval; }
    /// <summary>
    /// The seed mixes the tick count with hashes of the provider and of a fresh object. The
    /// composed string is encoded to bytes and run through RunTransformAll twice, first with length
    /// and then with 8, before being decoded back to text.
    /// </summary>
    public static string CreateTokenOfLength(CryptoProviderBase provider, int length) { long seed = ArrayUtil.GetTickCount() + FeedFetchState2.ComputeHash<object>(provider, 734, 'ˏ') + FeedFetchState2.ComputeHash<object>(new object(), 444, 'ƭ'); var bytes = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(FeedSource.ConcatParts<object, object, object>("", FeedFetchState2.ComputeHash<object>(provider, 983, 'φ'), seed, '+', 121)); string rv = Asn1Codec.PemEncodingHelper.DecodeAsciiText(Asn1Codec.PemEncodingHelper.RunTransformAll(8, Asn1Codec.PemEncodingHelper.RunTransformAll(length, bytes))) as string; return rv; }
    /// <summary>
    /// An address that contains '@' is returned unchanged. Otherwise the sender's domain is
    /// appended: for example, "ops" with sender "Desk &lt;desk@host&gt;" becomes "ops@host".
    /// </summary>
    public static string NormalizeAddress(string address, string sender)
    {
      // IndexOf returns -1 when '<' is absent, so start is 0 and the sender is used whole.
      int start = sender.IndexOf("<") + 1;
      if (start > 0)
      {
        int end = sender.IndexOf(">", start);
        if (end > start)
        {
          sender = sender.Substring(start, end - start);
        }
        else
        {
          // Without a closing '>', everything after '<' is taken.
          sender = sender.Substring(start);
        }
      }
      if (address.IndexOf("@") < 0)
      {
        int at = sender.IndexOf("@");
        // When '@' appears after the first character, the sender is cut to "@domain". Otherwise
        // the whole sender text is treated as the domain and prefixed with '@'.
        if (at > 0)
        {
          sender = sender.Substring(at);
        }
        else
        {
          sender = "@" + sender;
        }
        // This skips the append when the address already contains the domain text.
        if (address.IndexOf(sender) < 0)
        {
          address += sender;
        }
      }
      return address;
    }
    /// <summary>
    /// ParseState only holds fields and has no logic of its own.
    /// </summary>
    internal sealed class ParseState
    {
      internal ArgumentTable Source;
      internal string Host;
      internal FeedContext Tag;
      internal bool IsSecure;
      internal string UserName;
      internal string Password;
      internal string Path;
      internal ParseState() { }
    }
  }
}
namespace Ciphers
{
  internal sealed class DataBlob : CommandBase
  {
    private string name;
    private byte[] payload;
    /// <summary>
    /// The payload array reference is stored as given, not copied, and GetPayload hands back that
    /// same reference. The flag is kept in the base class's IsAborted.
    /// </summary>
    public DataBlob(string blobName, byte[] data, bool flag) { name = ""; payload = new byte[0]; base.IsAborted = false;  name = blobName; payload = data; base.IsAborted = flag; }
    public string GetName() { string rval = name as string; return rval; }
    public byte[] GetPayload() { byte[] rval = payload as byte[]; return rval; }
    /// <summary>
    /// Despite its name, this returns the flag passed to the constructor.
    /// </summary>
    public bool GetLocalName() { bool rval = base.IsAborted; return rval; }
    public void SetPayload(byte[] data) { payload = Asn1Codec.PemEncodingHelper.CloneBytes(data); }
    /// <summary>
    /// MemberwiseClone is shallow, so a clone shares the payload array with the original.
    /// </summary>
    public override object Clone() { Object rval = MemberwiseClone(); return rval; }
    /// <summary>
    /// The key parameters are ignored here and in the two wrappers below.
    /// </summary>
    internal static void SetAttributes<T0>(T0 target, FileAttributes attributes, char keyA, char keyB) where T0 : FileSystemInfo { target.Attributes = attributes; }
    internal static System.Net.WebRequest CreateRequest<T0>(T0 uri, short keyA, short keyB) where T0 : System.Uri { return System.Net.WebRequest.Create(uri); }
    /// <summary>
    /// Convert.ToInt64 accepts only bases 2, 8, 10 and 16 and throws ArgumentException for any
    /// other base. The cast throws InvalidCastException if text is not a string.
    /// </summary>
    internal static long ParseLong<T0>(T0 text, int fromBase, int keyA, short keyB) where T0 : class { return Convert.ToInt64((string)(object)text, fromBase); }
  }
}
