/*
 * Infers one column's type from the values fed to it, one ParseValue call per value. It keeps
 * candidate flags for integer, long, double, currency, boolean, date and datetime, which start
 * from the constructor arguments and which ParseValue only ever clears, so once a value rules a
 * type out, later values cannot bring it back. Each value is scanned character by character to
 * drop numeric and boolean candidates, then length limits and parse attempts settle integer, long
 * and double, and ValidateDate checks dates only when no number or boolean is left. InferredType
 * reports the first surviving candidate in a fixed priority order.
 */
using System;
using System.Globalization;
using System.Data.SqlClient;
namespace Asn1Codec
{
  public class FieldDescriptor2
  {
    /* flags used for the inferred type:
     * Pending = unknown, Dirty = integer, Nullable = long, Locked = double,
     * Enabled = boolean, Hovered = date, Journaled = datetime
     * Separator = minus sign, Quote = plus sign,
     * Escape = decimal separator, Delimiter = group separator
     * */
    private bool isCurrency;
    private string columnName;
    /// <summary>
    /// Set when either date candidate starts on, and cleared after the first value ValidateDate
    /// parses, so only that value gets the comma-prefix test.
    /// </summary>
    private bool checkLeadingText;
    private char[] dateSeparators;
    private string culture;
    private string[] dateFormats;
    private ItemRecord.FlagSet flags;
    /// <summary>
    /// One parser shared by every instance; ValidateDate locks on it, so date checks from different
    /// columns run one at a time.
    /// </summary>
    private static FlexDate dateParser = new FlexDate();

    public FieldDescriptor2(string aColumnName) : this(aColumnName, true, true, true, true, true, true,
      true) { }

    public FieldDescriptor2(string aColumnName, 
      bool aIsNumberCheck, 
      bool aIsIntCheck, 
      bool aIsLongCheck, 
      bool aIsDoubleCheck, 
      bool aIsBooleanCheck, 
      bool aIsDateCheck, 
      bool aIsCurrencyCheck)
    {
      flags = new ItemRecord.FlagSet();
      flags.Enabled = false;
      isCurrency = false;
      flags.Hovered = false;
      flags.Journaled = false;
      flags.Locked = false;
      flags.Dirty = false;
      flags.Nullable = false;
      flags.Pending = true;
      checkLeadingText = false;
      flags.Separator = '-';
      flags.Quote = '+';
      dateSeparators = new char[] { '/', '-', ':', ' ' };
      culture = ValueHelper2.ConvertToString<object>(RsaEncryptedKey.s(606, 'ɨ'), '˅', 742);
      dateFormats = new String[] { };
      this.columnName = aColumnName;
      // Each candidate starts from one constructor argument; a candidate that starts false can
      // never be inferred, because ParseValue only clears flags.
      this.flags.Enabled = aIsNumberCheck;
      isCurrency = aIsIntCheck;
      flags.Hovered = aIsLongCheck;
      flags.Journaled = aIsDoubleCheck;
      flags.Locked = aIsBooleanCheck;
      flags.Dirty = aIsDateCheck;
      flags.Nullable = aIsCurrencyCheck;

      if (flags.Hovered || flags.Journaled)
      {
        checkLeadingText = true;
      }

      flags.Escape = CharUtil.X<string>(MailMessage.n<NumberFormatInfo>(
        execmodel.BaseOperator.GetNumberFormat<CultureInfo>(RsaEncryptedKey.s(703, 'ʉ'), 234, 'Ú'), 247, 221), ']', '.');
      // The group separator starts as the invariant culture's ","; ApplyCulture replaces it
      // together with the decimal separator held in Escape.
      flags.Delimiter = Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator);
    }

    public void ApplyCulture(string aCulture)
    {
      if (StringUtil.aR(aCulture))
      {
        this.culture = ValueHelper2.ConvertToString<object>(RsaEncryptedKey.s(143, '¹'), '˔', 759);
      }
      else
      {
        this.culture = aCulture;
      }
      flags.Escape = CharUtil.X<string>(MailMessage.n<NumberFormatInfo>(
        execmodel.BaseOperator.GetNumberFormat<CultureInfo>(MelmeTro.Formatters.replace.GetCulture<string>(this.culture, '\u0304', 893), 316, 'Č'), 62, 20), 'Ʊ', 'ǂ');
      // CultureInfo.GetCultureInfo throws CultureNotFoundException for an unknown name, and
      // Convert.ToChar throws unless the separator is exactly one character.
      flags.Delimiter = Convert.ToChar(CultureInfo.GetCultureInfo(this.culture).NumberFormat.NumberGroupSeparator);
    }

    public void SetDateFormats(string[] aDateTimeFormats)
    {
      // Stored as given; ValidateDate tries them in array order, and an empty array makes it use
      // general date parsing instead.
      dateFormats = aDateTimeFormats;
    }

    public string ParseWithCulture(string aColumnValue, string aCulture)
    {
      // The culture change persists for every later ParseValue call, not just this value.
      ApplyCulture(aCulture);
      return ParseValue(aColumnValue);
    }

    public string ParseValue(string aColumnValue)
    {
      int intValue = 0;
      long longValue = 0;
      double doubleValue = 0;

      // Values for which StringUtil.aR returns true leave every flag untouched, so a column
      // holding only such values stays "unknown".
      if (!StringUtil.aR(aColumnValue))
      {
        flags.Pending = false; //unknown
        bool hasCurrencySymbol = false;
        bool hasPoint = false;
        bool hasDigit = false;
        bool hasExponent = false;
        bool hasExponentDigit = false;
        bool hasExponentSign = false;
        if (flags.Dirty || flags.Nullable || flags.Locked || flags.Enabled || isCurrency)
        {
          for (int n = 0; n < aColumnValue.Length; n++)
          {
            char c = aColumnValue[n];
            if (((c >= 'A') && (c <= 'Z')) || ((c >= 'a') && (c <= 'z'))) //--- isAlpha
            {
              if (flags.Enabled)
              {
                if ((c == 't') || (c == 'T') || (c == 'f') || (c == 'F'))
                {
                  // Boolean survives only for the single letters t or f or the whole words true or
                  // false, in any case; since the loop stops at the first non-exponent letter,
                  // that first letter decides, so "tx" drops boolean and "True" keeps it.
                  if (!((aColumnValue.Length <= 1) || 
                    ByteConverter.EqualsOrdinalIgnoreCase(aColumnValue, "true") || 
                    ByteConverter.EqualsOrdinalIgnoreCase(aColumnValue, "false")))
                  {
                    flags.Enabled = false;
                  }
                }
                else
                {
                  flags.Enabled = false;
                }
              }

              // An E or e after a digit marks an exponent once; integer and long drop, and
              // hasPoint is set so that a decimal separator after the exponent, as in "1e5.2",
              // drops double and currency too.
              if (hasDigit && ((c == 'E') || (c == 'e')) && (!hasExponent))
              {
                hasExponent = true;
                hasPoint = true;
                flags.Dirty = false;
                flags.Nullable = false;
              }
              else
              {
                // Any other letter rules out every numeric type and ends the scan, so "12ab" stops
                // at 'a'.
                flags.Dirty = false;
                flags.Nullable = false;
                flags.Locked = false;
                isCurrency = false;
                break;
              }
            }
            else
            {
              // Any non-letter rules out boolean, so "1" and "0" are never boolean.
              flags.Enabled = false; //not a boolean
              if (isCurrency || flags.Dirty || flags.Nullable || flags.Locked)
              {
                if (!((c >= '0') && (c <= '9')))
                {
                  // A first decimal separator drops integer and long; a second one drops double
                  // and currency as well.
                  if (c == flags.Escape)
                  {
                    flags.Dirty = false;
                    flags.Nullable = false;
                    if (hasPoint)
                    {
                      isCurrency = false;
                      flags.Locked = false;
                    }
                    else
                    {
                      hasPoint = true;
                    }
                  }
                  else if (Char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.CurrencySymbol)
                  {
                    flags.Dirty = false;
                    flags.Nullable = false;
                    flags.Locked = false;
                    if (hasCurrencySymbol)
                    {
                      isCurrency = false;
                    }
                    else
                    {
                      hasCurrencySymbol = true;
                    }
                  }
                  else if (((c == flags.Separator) || (c == flags.Quote)) && hasExponent && (!hasExponentSign) && (!hasExponentDigit))
                  {
                    hasExponentSign = true;
                  }
                  else if (!((c == flags.Separator) && (n == 0)))
                  {
                    flags.Dirty = false;
                    flags.Nullable = false;
                    if (c != flags.Delimiter)
                    {
                      flags.Locked = false;
                      isCurrency = false;
                    }
                  }
                }
                else
                {
                  // Mantissa and exponent digits are tracked separately so that a trailing E with
                  // no digits after it can be rejected once the loop ends.
                  if ((!hasDigit) && (!hasExponent))
                  {
                    hasDigit = true;
                  }
                  else if (hasExponent && (!hasExponentDigit))
                  {
                    hasExponentDigit = true;
                  }
                }

                // Past the twelfth character integer is dropped early; the exact length limit is
                // applied after the loop.
                if (n > 11)
                {
                  flags.Dirty = false;
                }
              }
            }//ends else

          }//ends for
        }

        if ((flags.Dirty || flags.Nullable || flags.Locked || isCurrency) && hasDigit && hasExponent)
        {
          if (!hasExponentDigit)
          {
            //found E but no number came after it
            flags.Dirty = false;
            flags.Nullable = false;
            flags.Locked = false;
            isCurrency = false;
          }
        }//ends

        // A value with no digit at all, such as "-" or "$", is not a number of any kind.
        if ((flags.Dirty || flags.Nullable || flags.Locked || isCurrency) && !hasDigit)
        {
          flags.Dirty = false;
          flags.Nullable = false;
          flags.Locked = false;
          isCurrency = false;
        }

        // Ten characters, or eleven with a leading minus, is the length of the widest int, so only
        // values of exactly that length go to TryParseInt; longer ones drop integer and shorter
        // ones keep it without parsing, as "2147483648" is parsed while "123" is not.
        if (flags.Dirty)
        {
          int minlen;
          if (aColumnValue[0] == flags.Separator)
          {
            minlen = 11;
          }
          else
          {
            minlen = 10;
          }

          if (aColumnValue.Length == minlen)
          {
            flags.Dirty = DecryptModeBase.TryParseInt<string>(aColumnValue, ref intValue, 853, 889);
          }
          else if (aColumnValue.Length > minlen)
          {
            flags.Dirty = false;
          }
        }

        // Long is considered only once integer is gone: 19 characters, or 20 with a minus, go to
        // TryParseLong, and longer values drop long.
        if (!flags.Dirty)
        {
          if (flags.Nullable)
          {
            Int32 minlen;
            if (aColumnValue[0] == flags.Separator)
            {
              minlen = 20;
            }
            else
            {
              minlen = 19;
            }

            if (aColumnValue.Length == minlen)
            {
              flags.Nullable = UnassignedPacket.TryParseLong<string>(aColumnValue, ref longValue, 880, 805);
            }
            else if (aColumnValue.Length > minlen)
            {
              flags.Nullable = false;
            }

          }

          if (!flags.Nullable)
          {
            // Double values shorter than 308 characters (309 with a minus) keep double without
            // parsing; only longer ones go to TryParseDouble.
            if (flags.Locked)
            {
              Int32 minlen;
              if (aColumnValue[0] == flags.Separator)
              {
                minlen = 309;
              }
              else
              {
                minlen = 308;
              }

              if (aColumnValue.Length >= minlen)
              {
                flags.Locked = ResultSetBase.TryParseDouble<string>(aColumnValue, ref doubleValue, 'Σ', 988);
              }
            }
            else if (flags.Enabled || isCurrency)
            {
              flags.Hovered = false;
              flags.Journaled = false;
            }
            else if (flags.Hovered || flags.Journaled)
            {
              ValidateDate(aColumnValue, dateFormats);
            }
          }
        }
      }

      return InferredType();
    }

    //
    // Validates a date or datetime column value against all defined date formats if any,
    // otherwise against the general date parsing.
    private void ValidateDate(string aColumnValue, string[] aDateTimeFormats)
    {
      lock (dateParser)
      {
        if (aDateTimeFormats.Length > 0)
        {
          foreach (string format in aDateTimeFormats)
          {
            // A format that throws is skipped; the first format that parses decides and returns,
            // and later formats are not tried.
            try
            {
              CultureInfo provider = !StringUtil.aR(culture)
                ? MelmeTro.Formatters.replace.GetCulture<string>(culture, '^', 39)
                : RsaEncryptedKey.s(344, 'Ů');
              FlexDate parsed = dateParser.M(aColumnValue, format, false, true, true, provider, true);
              if (checkLeadingText)
              {
                // When a comma appears after the first character and StringUtil.Fc accepts the
                // text before it, both date candidates drop.
                if ((ResponseState.FindCharIndex<string>(aColumnValue, ',', 'ʑ', 'ʭ') > 0) &&
                  StringUtil.Fc(Annotation.SliceText<string>(aColumnValue, 0, ResponseState.FindCharIndex<string>(aColumnValue, ',', 'ɯ', 'ɓ'), 390, 'ǜ')))
                {
                  flags.Hovered = false;
                  flags.Journaled = false;
                }
                checkLeadingText = false;
              }
              if (!((parsed.GetDayOfMonth() == 0) && (parsed.GetMonthValue() == 0) && (parsed.GetMinuteOfHour() == 0)))
              {
                flags.Hovered = false;
              }
              return;
            }
            catch (Exception)
            {
              //try the next format
            }
          }
        }
        else
        {
          DateTime parsedDate = default(DateTime);
          // With no formats the value goes to SqlFrameClause.N; when that returns false control
          // falls through and both date candidates drop.
          if (EvdeFen.Sql.SqlFrameClause.N<string>(aColumnValue, ref parsedDate, 72, 65))
          {
            if (!((SecureClient.GetDateField(ref parsedDate, 257, 274) == 0) &&
              (SecureClient.GetDateField(ref parsedDate, 145, 133) == 0) &&
              (BearerAuthenticator.ReadDatePart(ref parsedDate, '˔', '˶') == 0)))
            {
              flags.Hovered = false;
            }
            if (checkLeadingText)
            {
              if ((ResponseState.FindCharIndex<string>(aColumnValue, ',', 'ȇ', 'Ȼ') > 0) &&
                StringUtil.Fc(Annotation.SliceText<string>(aColumnValue, 0, ResponseState.FindCharIndex<string>(aColumnValue, ',', '\u0083', '¿'), 939, 'ϱ')))
              {
                flags.Hovered = false;
                flags.Journaled = false;
              }
              checkLeadingText = false;
            }
            return;
          }
        }
      }
      // Reached when no format parsed the value or the general parse failed, so the value is
      // neither a date nor a datetime.
      flags.Hovered = false;
      flags.Journaled = false;
    }

    public String InferredType()
    {
      // Priority is unknown, integer, long, double, currency, boolean, date, datetime, then
      // string; with every check on and "." as decimal separator, a column fed "12" then "3.5"
      // reports integer after the first value and double after the second, because the '.' cleared
      // integer and long.
      return (flags.Pending)
        ? FieldCollection.UnknownType
        : (flags.Dirty)
        ? FieldCollection.IntegerType
        : (flags.Nullable)
        ? FieldCollection.LongType
        : (flags.Locked)
        ? FieldCollection.DoubleType
        : (isCurrency)
        ? FieldCollection.CurrencyType
        : (flags.Enabled)
        ? FieldCollection.BooleanType
        : (flags.Hovered)
        ? FieldCollection.DateType
        : (flags.Journaled)
        ? FieldCollection.DateTimeType
        : FieldCollection.StringType;
    }

    public void SetType(string aTypeName)
    {
      // Every candidate is cleared first, so afterwards one flag is set, or none for "string".
      flags.Pending = false;
      isCurrency = false;
      flags.Dirty = false;
      flags.Nullable = false;
      flags.Locked = false;
      flags.Hovered = false;
      flags.Journaled = false;
      flags.Enabled = false;

      string typeName = MelmeTro.includes.infoModal_rst.GetPathPart<string>(aTypeName, 506, 461);
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, FieldCollection.StringType, 398, 499))
      {
        //string: no flag set
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, FieldCollection.IntegerType, 216, 165))
      {
        this.flags.Dirty = true;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, FieldCollection.LongType, 268, 369))
      {
        this.flags.Nullable = true;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, FieldCollection.DoubleType, 546, 607))
      {
        this.flags.Locked = true;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, FieldCollection.DateType, 689, 716))
      {
        this.flags.Hovered = true;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, FieldCollection.DateTimeType, 103, 26))
      {
        this.flags.Journaled = true;
      }
      else if (MelmeTro.unauth_rst.StringsEqual<string, string>(typeName, FieldCollection.BooleanType, 976, 941))
      {
        this.flags.Enabled = true;
      }
      else if (typeName.Equals(FieldCollection.CurrencyType))
      {
        this.isCurrency = true;
      }
      else
      {
        // An unrecognised name sets Pending, so InferredType reports "unknown" until ParseValue
        // sees a value.
        this.flags.Pending = true;
      }
    }

    public bool ContainsChar(char test, char[] chars)
    {
      // Linear scan of the array; an empty array returns false.
      for (int n = 0; n < chars.Length; n++)
      {
        if (chars[n] == test)
        {
          return true; //chars contains
        }
      }

      return false; //not contains
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }
    public override bool Equals(Object aObject)
    {
      // Two descriptors are equal when StringsEqual matches their column names; the argument is
      // cast directly, so it must be a FieldDescriptor2.
      if (MelmeTro.unauth_rst.StringsEqual<string, string>(((FieldDescriptor2)aObject).GetName(), this.columnName, 33, 92))
      {
        return true;
      }
      return false;
    }

    public String GetName()
    {
      return columnName;
    }
  }
}
