/*
 * Converts strings read from a data source into typed values chosen by an integer target code, and
 * formats typed values back into strings. A shared Default instance holds the invariant culture.
 * The constructor is private, so every other instance comes from Clone, and the factory methods
 * copy Default and then set flags from connection properties and configuration.
 * ConvertValueWithFlag sends each code to a private To* parser, and its catch turns failures into
 * null or a MIRORELException. Date parsing goes through one static parser under a lock, and
 * FormatValue reads the same culture and GMT flag on output.
 */
using System;
using System.Text;
using System.Globalization;
using MelmeTro;
using MelmeTro.Formatters;
using EvdeFen.Sql;
using MelmeTro.core;
using MelmeTro.help;
using MelmeTro.help.odata;

namespace Asn1Codec
{
  /// <summary>
  /// Class for converting the core data type given to a output type.
  ///
  /// Core Types
  /// --string:
  //  --int:
  //  --long:
  //  --decimal:
  //  --double:
  //  --float:
  //  --datetime:
  //  --boolean:
  //  --timespan:
  //  --byte[]
  /// </summary>
  public partial class SqlValueConverter
  {
    /// <summary>
    /// Shared base configuration; the static constructor gives it the invariant culture, and both
    /// factory methods start from a copy of it.
    /// </summary>
    public static SqlValueConverter Default;
    
    /// <summary>
    /// Static, so one parser serves every instance; ParseDate locks on it before each call.
    /// </summary>
    private static FlexDate dateParser = new FlexDate();
    
    private bool reportsGmtTime;
    /// <summary>
    /// Passed to the date parser for target codes 5 and 6; CreateFromConnection empties it, while
    /// CreateFromConfig reads it from configuration.
    /// </summary>
    private string[] preferredDateFormats;
    /// <summary>
    /// Null in a newly constructed instance until Clone or SetCulture fills it; the number parsers
    /// and FormatValue read it directly.
    /// </summary>
    private CultureInfo culture;
    /// <summary>
    /// When true, unknown target codes and any conversion failure yield null instead of the raw
    /// string or an exception.
    /// </summary>
    private bool replaceInvalidTypesWithNull;
    /// <summary>
    /// Compared with BASE64 in ToByteArray to choose between the two byte decoders.
    /// </summary>
    private string binaryDataFormat;
    private static CultureInfo invariantCulture;
    /// <summary>
    /// Only ever cleared, by ResetCachedCulture.
    /// </summary>
    private static CultureInfo cachedCulture;
    /// <summary>
    /// Consulted only by ParseDate: None and Strict allow short colon-free values to force GMT
    /// conversion, and Nullable does not.
    /// </summary>
    private DateHandlingMode dateHandling;
    private bool booleanAsBit;
    /// <summary>
    /// In FormatValue this makes dates format from a copy, with trailing Z/z pattern letters
    /// replaced by a literal +00:00; for target code 6 it makes the result a copy.
    /// </summary>
    private bool convertDateTimeToGmt;
    private bool replaceInvalidDatesWithNull;
    private bool useGmtForDates;
    private string dateTimeStringFormat;

    public enum DateHandlingMode
    {
      None,
      Nullable,
      Strict
    }

    /// <summary>
    /// Runs once before first use; Default is the only instance not made by Clone, so the culture
    /// set here is the one every clone inherits.
    /// </summary>
    static SqlValueConverter()
    {
      invariantCulture = CultureInfo.InvariantCulture;
      Default = new SqlValueConverter();
      Default.culture = invariantCulture;
    }

    /// <summary>
    /// Builds a converter from connection properties: the GMT flags and boolean-as-bit come from
    /// the connection, and the output date pattern comes from DateTimeStringFormat. Preferred
    /// formats are emptied and date handling is set to None, so ParseDate may force GMT for short
    /// values.
    /// </summary>
    public static SqlValueConverter CreateFromConnection(IDataConnection c)
    {
      SqlValueConverter conv = Default.Clone();

      conv.SetUseGmtForDates(
        ConfigReader.i.GetConfigAsBoolean(DbOptions.UseGMTForDates, false));

      conv.SetReportsGmtTime(GetBooleanProperty(c, "convertdatetimetogmt", false));
      conv.SetConvertDateTimeToGmt(GetBooleanProperty(c, "convertdatetimetogmt", false));

      //  Retrieve date formats to try to parse
      object format = c.GetConnectionProperty("DateTimeStringFormat");
      // When StringUtil.aR holds for the property read as a string (a non-string property reads as
      // null), the fixed pattern with milliseconds and offset is used instead.
      if (StringUtil.aR(format as string)) format = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";

      conv.SetDateTimeStringFormat(
        format as string);
      conv.SetPreferredDateFormats(
        new string[0]);

      conv.SetDateHandling(DateHandlingMode.None);
      conv.SetBooleanAsBit(GetBooleanProperty(c, "BooleanAsBit", false));

      return conv;
    }

    /// <summary>
    /// Builds a converter mostly from global configuration: reported GMT time defaults to true, and
    /// preferred parse formats and the output pattern come from DbOptions. The two
    /// replace-with-null flags and the GMT conversion flag come from the connection. Nullable date
    /// handling keeps ParseDate from forcing GMT conversion.
    /// </summary>
    public static SqlValueConverter CreateFromConfig(IDataConnection c)
    {
      SqlValueConverter conv = Default.Clone();

      conv.SetUseGmtForDates(
        ConfigReader.i.GetConfigAsBoolean(DbOptions.UseGMTForDates, false));

      conv.SetConvertDateTimeToGmt(
        GetBooleanProperty(c, "convertdatetimetogmt", false));

      conv.SetReportsGmtTime(
        ConfigReader.i.GetConfigAsBoolean(DbOptions.ReportsGMTTime, true));

      conv.SetPreferredDateFormats(
        ConfigReader.i.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));

      conv.SetDateTimeStringFormat(
        ConfigReader.i.GetConfigAsString(DbOptions.SourceDatetimeStringFormat, "yyyy-MM-dd'T'HH:mm:ss.fffzzz"));

      conv.SetReplaceInvalidDatesWithNull(
        GetBooleanProperty(c, "replaceinvaliddateswithnull", false));

      conv.SetReplaceInvalidTypesWithNull(
        GetBooleanProperty(c, "ReplaceInvalidTypesWithNull", false));

      conv.SetDateHandling(DateHandlingMode.Nullable);

      return conv;
    }

    /// <summary>
    /// Clears the static cachedCulture field, which all instances share.
    /// </summary>
    public static void ResetCachedCulture()
    {
      cachedCulture = null;
    }
    #region Constructors
    /// <summary>
    /// Leaves culture null, and reads useGmtForDates and binaryDataFormat from configuration on
    /// every construction, clones included.
    /// </summary>
    private SqlValueConverter()
    {
      reportsGmtTime = false;
      convertDateTimeToGmt = false;
      preferredDateFormats = new string[0];
      replaceInvalidDatesWithNull = false;
      useGmtForDates = ConfigReader.i.GetConfigAsBoolean(DbOptions.UseGMTForDates, false);
      replaceInvalidTypesWithNull = false;
      dateTimeStringFormat = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";
      binaryDataFormat = ConfigReader.i.GetConfigAsString(DbOptions.BinaryDataFormat, "BASE64");
      dateHandling = DateHandlingMode.Strict;
      booleanAsBit = false;
    }
    #endregion

    #region Builders
    /// <summary>
    /// Copies every setting except useGmtForDates, which the new instance reads from configuration
    /// in its constructor; the preferred formats array is shared by reference, so changing its
    /// elements affects both converters.
    /// </summary>
    public SqlValueConverter Clone()
    {
      SqlValueConverter conv = new SqlValueConverter();
      conv.reportsGmtTime = this.reportsGmtTime;
      conv.convertDateTimeToGmt = this.convertDateTimeToGmt;
      conv.preferredDateFormats = this.preferredDateFormats;
      conv.culture = this.culture;
      conv.replaceInvalidDatesWithNull = this.replaceInvalidDatesWithNull;
      conv.replaceInvalidTypesWithNull = this.replaceInvalidTypesWithNull;
      conv.dateTimeStringFormat = this.dateTimeStringFormat;

      conv.binaryDataFormat = this.binaryDataFormat;
      conv.dateHandling = this.dateHandling;
      conv.booleanAsBit = this.booleanAsBit;

      return conv;
    }

    public void SetUseGmtForDates(bool ue)
    {
      useGmtForDates = ue;
    }
    public void SetReportsGmtTime(bool cd)
    {
      reportsGmtTime = cd;
    }
    public void SetConvertDateTimeToGmt(bool cd)
    {
      convertDateTimeToGmt = cd;
    }
    public void SetReplaceInvalidDatesWithNull(bool drwn)
    {
      replaceInvalidDatesWithNull = drwn;
    }
    public void SetReplaceInvalidTypesWithNull(bool sdr)
    {
      replaceInvalidTypesWithNull = sdr;
    }
    public void SetPreferredDateFormats(string[] pdf)
    {
      preferredDateFormats = pdf;
    }
    public void SetDateTimeStringFormat(string sdsf)
    {
      dateTimeStringFormat = sdsf;
    }
    public void SetDateHandling(DateHandlingMode ct)
    {
      dateHandling = ct;
    }

    public void SetCulture(CultureInfo ci)
    {
      culture = ci;
    }
    public void SetBooleanAsBit(bool ans)
    {
      booleanAsBit = ans;
    }
    #endregion

    #region Type Accessors
    public CultureInfo GetCulture()
    {
      return culture;
    }
    #endregion

    #region Conversion Methods
    /// <summary>
    /// Uses reportsGmtTime as the automatic GMT flag, which only target code 6 passes on to the
    /// date parser.
    /// </summary>
    public object ConvertValue(string s, int target, int len)
    {
      return ConvertValueWithFlag(s, target, len, reportsGmtTime);
    }

    public object ConvertValueWithFlag(string s, int target, int len, bool bAutoGMTConv)
    {
      // Target 16 returns the input unchanged before the null check, so it yields null or any
      // string without parsing.
      if (target == 16)
      {
        return s;
      }

      if (s == null)
      {
        return null;
      }

      try
      {
        switch (target)
        {
          // The sbyte and unsigned codes reuse the signed parsers and cast the result, so each
          // accepts both the signed and unsigned range of its width; under default unchecked
          // arithmetic "-1" for code 14 becomes byte 255 in ToByte and sbyte -1 again here.
          case 14: return (sbyte)ToByte(s);
          case 18: return (UInt16)ToShort(s);
          case 19: return (UInt32)ToInt(s);
          case 20: return (UInt64)ToLong(s);
          case 2: return ToByte(s);
          case 10: return ToShort(s);
          case 11: return ToInt(s);
          case 12: return ToLong(s);
          case 3: return ToBool(s);
          // len is the number of decimal places to round to, and it is ignored when zero or
          // negative.
          case 7: return ToDecimal(s, len);
          case 8: return ToDouble(s, len);
          case 15: return ToFloat(s, len);

          // Code 5 always parses without GMT conversion; if parsing fails and SupportsDateLiterals
          // is enabled, the raw string is returned as a literal.
          case 5:
            try
            {
              return ToDateTime(s, false, preferredDateFormats);
            }
            catch (MIRORELException)
            {
              if (ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsDateLiterals, false))
              {
                return s;
              }
              else
              {
                throw new MIRORELException("", ErrorFactory2.a("Error parsing date value [{0}].", new object[] { s }));
              }
            }

          case 6:
            try
            {
              FlexDate dt = ToDateTime(s, bAutoGMTConv, preferredDateFormats);
              // Empty input parses to null, which passes through without a copy.
              if (convertDateTimeToGmt && dt != null)
              {
                return dt.Clone();
              }
              return dt;
            }
            catch (MIRORELException)
            {
              if (ConfigReader.i.GetConfigAsBoolean(DbOptions.SupportsDateLiterals, false))
              {
                return s;
              }
              else
              {
                throw new MIRORELException("", ErrorFactory2.a("Error parsing date value [{0}].", new object[] { s }));
              }
            }

          // Code 17 uses ParseOffsetDateTime, a time-of-day parser, not the preferred formats.
          case 17: return ToDateTime(s);
          case 1001: return ToType(s);
          case 1: return ToByteArray(s);

          default:
            if (replaceInvalidTypesWithNull)
              return null;
            else
              return s;
        }
      }
      catch (Exception e)
      {
        // Checked first, so even the date exceptions thrown by the cases above become null when
        // invalid types are replaced.
        if (replaceInvalidTypesWithNull)
        {
          return null;
        }

        // A MIRORELException passes through unchanged; any other exception, such as a
        // FormatException from float parsing, is wrapped with the text from StringUtil.cP.
        if (e is MIRORELException)
          throw (MIRORELException)e;

        throw new MIRORELException("CoreTypeConverter", StringUtil.cP(e));
      }
    }

    public string FormatAsString(object s)
    {
      return FormatValue(s, this.dateTimeStringFormat);
    }

    /// <summary>
    /// Null and DBNull both format as null; float, double and decimal use the converter's culture,
    /// the same one the parsers read.
    /// </summary>
    public string FormatValue(object s, string sFormat)
    {
      if (s == null)
        return null;
      if (s == DBNull.Value)
        return null;

      if (s is float)
        return ((float)s).ToString(culture.NumberFormat);
      if (s is double)
        return ((double)s).ToString(culture.NumberFormat);
      if (s is decimal)
        return ((decimal)s).ToString(culture.NumberFormat);

      if (s is FlexDate)
      {
        FlexDate dt = (FlexDate)s;

        if (!convertDateTimeToGmt)
        {
          return dt.FormatText(sFormat, false, culture);
        }

        dt = dt.Clone();

        // When the pattern ends in Z/z letters, they are cut off and +00:00 is appended. For
        // "HH:mm:sszzz" the loop stops at the first of the three z's, the date is formatted with
        // "HH:mm:ss", and +00:00 follows the text.
        if (sFormat.EndsWith("Z") || sFormat.EndsWith("z"))
        {
          //  Correcting formatting...
          int xIndex = -1;

          for (int x = sFormat.Length - 1; x >= 0; x--)
          {
            char c = sFormat[x];

            if ((c == 'Z') || (c == 'z'))
              xIndex = x;     //  Mark the current location
            else
              break;          //  Reached the end of the Z/z's...
          }

          string newString = (xIndex > -1) ? sFormat.Substring(0, xIndex) : sFormat;

          string s2 = dt.FormatText(newString, false, culture);

          if (xIndex != -1)
            return s2 + "+00:00";

          return s2;
        }
        else
          return dt.FormatText(sFormat, false, culture);
      }

      // Without booleanAsBit a bool falls through to ToString, giving True or False.
      if (s is bool)
      {
        if (booleanAsBit)
          return ((bool)s) ? "1" : "0";
      }

      return s.ToString();
    }

    #endregion

    /// <summary>
    /// Returns defaultVal when reading the property throws a MIRORELException; other exceptions
    /// propagate.
    /// </summary>
    private static bool GetBooleanProperty(IDataConnection c, string propName, bool defaultVal)
    {
      try
      {
        return StringUtil.rg(c.GetConnectionProperty(propName), defaultVal);
      }
      catch (MIRORELException)
      {
        return defaultVal;
      }
    }

    /// <summary>
    /// Puts a semicolon between names and none before the first; an empty array yields an empty
    /// string.
    /// </summary>
    private static string GetCulturesString(string[] cultures)
    {
      StringBuilder result = new StringBuilder();
      foreach (string culture in cultures)
      {
        //  The semi-colon (';') is mandatory seperator for the Cultures setup.
        result.Append((result.Length > 0 ? ";" : "") + culture);
      }

      return result.ToString();
    }

    /// <summary>
    /// Tries int, then uint cast to int (values above int.MaxValue come back negative under
    /// unchecked arithmetic), then a double with no fraction, so "12.0" gives 12; null or empty
    /// gives 0.
    /// </summary>
    private int ToInt(string s)
    {
      int result = 0;
      double dValue;

      if ((s == null) || "".Equals(s)) return result;

      try
      {
        if (int.TryParse(s, NumberStyles.Integer, culture, out result)) return result;
        try
        {
          uint ui = uint.Parse(s, NumberStyles.Integer, culture);
          return (int)ui;
        }
        catch (Exception uEx)
        {
          // Only integral doubles pass, so "12.5" fails here and the uint exception goes to the
          // outer handler.
          if (double.TryParse(s, NumberStyles.Number, culture, out dValue) &&
              dValue % 1 == 0)
          {
            return ((int)dValue);
          }
          else
          {
            throw uEx;
          }
        }
      }
      catch (Exception e)
      {
        // After any failure, values that StringUtil.ru matches against true or false still return
        // 1 or 0; other format errors become a ParseException that names the input.
        if (StringUtil.ru(s, "true")) return 1;
        else if (StringUtil.ru(s, "false")) return 0;

        if (StringUtil.cP(e).Contains("Input string was not in a correct format."))
          throw ErrorFactory2.Y("ParseException", "Error parsing int value [{0}].", new Object[] { s });
        else
          throw e;
      }
    }

    /// <summary>
    /// Same sequence as ToInt at 64 bits: long, then ulong cast to long, then an integral double.
    /// </summary>
    private long ToLong(string s)
    {
      long result = 0;
      double dValue;

      if ((s == null) || "".Equals(s)) return result;

      try
      {
        if (long.TryParse(s, NumberStyles.Integer, culture, out result)) return result;
        try
        {
          ulong ul = ulong.Parse(s, NumberStyles.Integer, culture);
          return (long)ul;
        }
        catch (Exception uEx)
        {
          if (double.TryParse(s, NumberStyles.Number, culture, out dValue) &&
              dValue % 1 == 0)
          {
            //  If a floating value is identified and no extra decimal types, return as a normal value
            return ((long)dValue);
          }
          else
          {
            throw uEx;
          }
        }
      }
      catch (Exception e)
      {
        if (StringUtil.ru(s, "true")) return 1;
        else if (StringUtil.ru(s, "false")) return 0;

        if (StringUtil.cP(e).Contains("Input string was not in a correct format."))
          throw ErrorFactory2.Y("ParseException", "Error parsing long value [{0}].", new Object[] { s });
        else
          throw e;
      }
    }

    /// <summary>
    /// Parsing is left to StringUtil.rg, with false as the default.
    /// </summary>
    private bool ToBool(string s)
    {
      return StringUtil.rg(s, false);
    }

    /// <summary>
    /// Trims first, so whitespace-only input returns 0 just like null or empty.
    /// </summary>
    private decimal ToDecimal(string s, int len)
    {
      int _maxDecimals;

      if (s != null)
      {
        s = s.Trim();
      }

      if ((s == null) || "".Equals(s))
        return new decimal(0);

      // Capped at 28, the most places Math.Round on decimal accepts; "3.14159" with len 2 gives
      // 3.14.
      _maxDecimals = Math.Min(len, 28);

      decimal result = new decimal(0);

      try
      {
        // NumberStyles.Any accepts currency symbols, group separators, exponents and parentheses
        // as the culture defines them.
        result = decimal.Parse(s, NumberStyles.Any, culture);
        if (len > 0)
        {
          result = Math.Round(result, _maxDecimals);
        }
      }
      catch (Exception e)
      {
        if (StringUtil.cP(e).Contains("Input string was not in a correct format."))
          throw ErrorFactory2.Y("ParseException", "Error parsing decimal value [{0}].", new Object[] { s });
        else
          throw e;
      }

      return result;
    }

    /// <summary>
    /// A numeric string is mapped through SchemaInfo2.ToClrType, any other non-empty text maps to
    /// string, and null or empty maps to null.
    /// </summary>
    private Type ToType(string s)
    {
      if ((s == null) || "".Equals(s))
      {
        return null;
      }

      int i;

      if (int.TryParse(s, out i))
      {
        return SchemaInfo2.ToClrType(i);
      }

      return typeof(string);
    }

    /// <summary>
    /// Rounds to len places clamped to 15, the most Math.Round on double accepts; len of 0 or less
    /// keeps full precision.
    /// </summary>
    private double ToDouble(string s, int len)
    {
      double resultD;

      if ((s == null) || "".Equals(s))
        return 0.0;

      resultD = 0;

      try
      {
        resultD = double.Parse(s, culture);
      }
      catch (Exception e)
      {
        if (StringUtil.cP(e).Contains("Input string was not in a correct format."))
          throw ErrorFactory2.Y("ParseException", "Error parsing double value [{0}].", new Object[] { s });
        else
          throw e;
      }

      if (len > 0)
      {
        return Math.Round(resultD, Math.Min(Math.Max(0, len), 15));
      }
      else
      {
        return resultD;
      }
    }

    private float ToFloat(string s, int len)
    {
      float resultD;

      if ((s == null) || "".Equals(s))
        return 0.0f;

      // A format failure here is not turned into a ParseException; ConvertValueWithFlag wraps it
      // instead.
      resultD = float.Parse(s, culture);

      if (len > 0)
      {
        // Rounds in double, with places clamped to 7, and casts back to float.
        return (float)Math.Round(resultD, Math.Min(Math.Max(0, len), 7));
      }
      else
      {
        return resultD;
      }
    }

    /// <summary>
    /// Tries short, then ushort cast to short, so "65535" parses; true and false are handled as in
    /// ToInt.
    /// </summary>
    private short ToShort(string s)
    {
      short result = 0;
      ushort us;

      if ((s == null) || "".Equals(s)) return result;

      try
      {
        if (Int16.TryParse(s, NumberStyles.Integer, culture, out result)) return result;

        us = ushort.Parse(s, NumberStyles.Integer, culture);

        return (short)us;
      }
      catch (Exception e)
      {
        if (StringUtil.ru(s, "true")) return 1;
        else if (StringUtil.ru(s, "false")) return 0;

        if (StringUtil.cP(e).Contains("Input string was not in a correct format."))
          throw ErrorFactory2.Y("ParseException", "Error parsing short value [{0}].", new Object[] { s });
        else
          throw e;
      }
    }

    /// <summary>
    /// Tries sbyte and casts to byte, then byte, so both -128..127 and 0..255 are accepted;
    /// failures propagate to ConvertValueWithFlag.
    /// </summary>
    private byte ToByte(string s)
    {
      sbyte by;

      if ((s == null) || "".Equals(s)) return 0;

      if (sbyte.TryParse(s, NumberStyles.Integer, culture, out by))
        return (byte)by;

      return byte.Parse(s, NumberStyles.Integer, culture);
    }

    private FlexDate ToDateTime(string s, bool bAutoGMTConv, string[] formats)
    {
      if ((s == null) || "".Equals(s))
        return null;

      return ParseDate(s, bAutoGMTConv, formats);
    }

    /// <summary>
    /// Any failure of ParseOffsetDateTime becomes a ParseException that names the input.
    /// </summary>
    private FlexDate ToDateTime(string s)
    {
      if ((s == null) || "".Equals(s))
        return null;

      try
      {
        return ParseOffsetDateTime(s);
      }
      catch (Exception)
      {
        throw ErrorFactory2.Y("ParseException", "Error parsing date value [{0}].", new object[] { s });
      }
    }

    /// <summary>
    /// Null stays null, but an empty string is still passed to a decoder.
    /// </summary>
    private byte[] ToByteArray(string s)
    {
      if (s == null)
        return null;

      // With binaryDataFormat BASE64, the constructor's default, the text goes to StringUtil.cB;
      // otherwise StringUtil.FO receives it with the ISO-8859-1 encoding name.
      if (StringUtil.ru("BASE64", binaryDataFormat))
      {
        return StringUtil.cB(s);
      }
      else
      {
        return StringUtil.FO(s, "ISO-8859-1");
      }
    }

    //  Helpers
    private FlexDate ParseDate(string s, bool bAutoGMTConv, string[] formats)
    {
      object dtResult = null;

      // GMT conversion is forced when it is configured for dates, handling is None or Strict,
      // StringUtil.aR does not hold, and the value has at most 10 characters and no colon, so it
      // carries no hh:mm part.
      if (this.useGmtForDates && (dateHandling == DateHandlingMode.None ||
          dateHandling == DateHandlingMode.Strict) &&
          !(StringUtil.aR(s) ||
          s.Length > 10) &&
          s.IndexOf(':') == -1)
      {
        bAutoGMTConv = true;
      }

      //  Lock, since we mess with the culture
      lock (dateParser)
      {
        try
        {
          // Every parser error becomes a MIRORELException, which the date cases in
          // ConvertValueWithFlag catch to choose between the raw literal and an error.
          dtResult = dateParser.R(s, formats, bAutoGMTConv, true, false, culture);
        }
        catch (Exception)
        {
          throw new MIRORELException("", ErrorFactory2.a("Error parsing date value [{0}].", new object[] { s }));
        }
      }

      // A result that is not a FlexDate becomes null through the as cast.
      return dtResult as FlexDate;
    }

    /*
     * yyyy-MM-dd'T'HH:mm:ss.fff-08:00
     * yyyy-MM-dd'T'HH:mm:ss.fffZ
     * 
     */

    public static FlexDate ParseOffsetDateTime(string s)
    {
      // Reads hours, minutes and seconds as the text before the first colon, between the two
      // colons and after the second, then an optional fraction and an offset of Z, +hhmm or
      // -hh:mm, onto 1 January 1970. When StringUtil.aR holds for the input, the minimum date is
      // returned instead.
      if (StringUtil.aR(s))
      {
        return new FlexDate(1, 1, 1, 0, 0, 0, 0);
      }

      int iIndexOfColon = s.IndexOf(':');

      if (iIndexOfColon == -1)
      {
        throw ErrorFactory2.Y("ParseException", "Error parsing date value [{0}].", new object[] { s });
      }

      // Both colons are required; input with fewer is a ParseException.
      int iSecondColonIndex = s.IndexOf(':', iIndexOfColon + 1);

      if (iSecondColonIndex == -1)
      {
        throw ErrorFactory2.Y("ParseException", "Error parsing date value [{0}].", new object[] { s });
      }

      int iTimeZoneIndex = -1, iDecimalIndex = -1;
      int i = iSecondColonIndex + 1;

      bool bPositive = true;
      string timeZone = "";

      int len = s.Length;

      // Scans after the second colon for the first Z/z or sign, which starts the offset, and
      // records a dot as the start of the fraction.
      while (i < len)
      {
        char c = s[i];
        if ((c == 'Z') || (c == 'z'))
        {
          iTimeZoneIndex = i;
          timeZone = "0000";
          break;
        }
        else if ((c == '+') || (c == '-'))
        {
          if (c == '-')
          {
            bPositive = false;
          }

          iTimeZoneIndex = i;
          break;
        }
        else if (c == '.')
        {
          //  decimal value index
          iDecimalIndex = i;

          // Skips the fraction digits, then steps back one so the outer ++i lands on the first
          // non-digit, which lets a following sign or Z be seen.
          while ((++i) < len)
          {
            char c2 = s[i];
            if (!((c2 >= '0') && (c2 <= '9')))
            {
              --i;
              break;
            }
          }
        }

        ++i;
      }

      // With no offset, the seconds or fraction run to the end of the string.
      if (iTimeZoneIndex == -1)
      {
        iTimeZoneIndex = len;
      }

      string sHours = ByteConverter.Substring(s, 0, iIndexOfColon);
      string sMinutes = ByteConverter.Substring(s, iIndexOfColon + 1, iSecondColonIndex);
      string sSeconds = iDecimalIndex == -1 ? ByteConverter.Substring(s, iSecondColonIndex + 1, iTimeZoneIndex) : ByteConverter.Substring(s, iSecondColonIndex + 1, iDecimalIndex);
      string sMillis = iDecimalIndex == -1 ? "0" : ByteConverter.Substring(s, iDecimalIndex + 1, iTimeZoneIndex);

      // Fractions are truncated or right-padded to milliseconds: ".123456" gives 123 and ".5"
      // gives 500, while a bare "0" stays 0.
      if (sMillis.Length > 3)
      {
        sMillis = ByteConverter.Substring(sMillis, 0, 3);
      }
      else if (!StringUtil.ru(sMillis, "0"))
      {
        while (sMillis.Length < 3)
        {
          sMillis = sMillis + "0";
        }
      }

      if (StringUtil.aR(timeZone))
      {
        timeZone = (iTimeZoneIndex == len) ? "" : ByteConverter.SubstringFrom(s, iTimeZoneIndex + 1);
      }

      if (!StringUtil.aR(timeZone))
      {
        //  Only if timezone value...
        //  Strip out colon ':'
        timeZone = StringUtil.gh(timeZone, ":", "");

        // After colons are removed, at most four digits are allowed; shorter offsets are padded on
        // the right, so "+05" becomes 0500, five hours.
        if (timeZone.Length > 4)
        {
          throw ErrorFactory2.Y("ParseException", "Error parsing date value [{0}].", new Object[] { s });
        }

        while (timeZone.Length < 4)
        {
          timeZone = timeZone + "0";
        }
      }

      try
      {
        // Non-numeric parts make int.Parse throw, which is reported as a MIRORELException.
        int iHours = int.Parse(sHours), iMinutes = int.Parse(sMinutes), iSeconds = int.Parse(sSeconds), iMillis = int.Parse(sMillis);
        FlexDate dtResult = new FlexDate(1970, 1, 1, iHours % 24, iMinutes, iSeconds, iMillis);
        dtResult.AddYears(iHours / 24);

        if (!StringUtil.aR(timeZone))
        {
          int hours = int.Parse(ByteConverter.Substring(timeZone, 0, 2));
          int mins = int.Parse(ByteConverter.Substring(timeZone, 2, 4));

          if (!bPositive)
          {
            hours = -hours;
            mins = -mins;
          }

          // For "10:15:30.5-08:00": hours 10, minutes 15, seconds 30, millis 500, and offset 0800
          // negated, so AddTime receives -8 hours and 0 minutes.
          dtResult = dtResult.AddTime(hours, mins, 0);
        }

        return dtResult;
      }
      catch (Exception)
      {
        throw new MIRORELException("", ErrorFactory2.a("Error parsing date value [{0}].", new Object[] { s }));
      }
    }
    /// <summary>
    /// An empty or missing name falls back to the current culture.
    /// </summary>
    public static CultureInfo GetCultureFromName(string s)
    {
      return GetCultureInfo(s, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Same lookup, but falls back to the invariant culture.
    /// </summary>
    public static CultureInfo GetCultureFromLocale(string s)
    {
      return GetCultureInfo(s, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "Current" and "invariant" are matched case-insensitively; any other name goes to
    /// CultureInfo.GetCultureInfo, which throws CultureNotFoundException for an unknown name.
    /// </summary>
    private static CultureInfo GetCultureInfo(string language, CultureInfo alternative)
    {

      if (!StringUtil.aR(language))
      {
        if (ByteConverter.EqualsOrdinalIgnoreCase(language, "Current"))
          return CultureInfo.CurrentCulture;

        if ("invariant" == language.ToLower())
        {
          return CultureInfo.InvariantCulture;
        }

        return CultureInfo.GetCultureInfo(language);
      }

      return alternative;
    }
  }
}
