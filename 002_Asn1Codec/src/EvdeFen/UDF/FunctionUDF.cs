/*
 * Implements SQL-style string, math and date functions for the DataProvider as UDFGroup
 * subclasses. Each takes its arguments as a string array and returns a string or null. In every
 * class, InvokeFunction checks the argument count, parses the text arguments, and reports bad
 * input through exceptions from ExceptionMessages.GetByKey. GetInfo returns fixed XML help text
 * for the call. Numbers are read either through UDFHelpers parse methods, which report failure by
 * their return value, or through _ToInt32 and _ToDouble calls wrapped in try/catch. RTRIM and
 * STARTSWITH keep a static instance of another function class and forward their work to it.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Linq;
using System.Security.Cryptography;



namespace EvdeFen.UDF {
  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFRight : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      // The help XML is a verbatim literal, so its single quotes need no escaping, and the same
      // text is returned on every call.
      return @"<mirorel:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'><ns prefix=SqlString         name=http://udf.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' /><output desc='The substring.'/></mirorel:info>";
    }

    public override string InvokeFunction(string[] prms) {
      if (prms.Length != 2) {
        throw ExceptionMessages.GetByKey("left", "You must set two parameters.");
      }

      object result;

      // A null string argument short-circuits to a null result before the count argument is
      // parsed, so a bad count is not reported in that case.
      if (prms[0] == null){
        result = null;
      } else {
        var input = prms[0];
        // The value -1 is the fallback, so a count that fails to parse ends in the same exception
        // as a negative count.
        var characters = -1;

        try {
          // Parse failures are swallowed here on purpose; the range check below turns them into
          // the error.
          characters = ((string)prms[1])._ToInt32();
        } catch (Exception ex) {
        }

        if (characters < 0) {
          throw ExceptionMessages.GetByKey("right", "You must provide a positive number for the characters to count.");
        }

        // The first argument to Left is the string length minus the count, clamped at 0, so a
        // count longer than the string starts at index 0. For example, "abcdef" with a count of 2
        // passes 4 and 6.
        result = ((string)input).Left(Math.Max(0, ((string)input).Length - characters), ((string)input).Length);
      }

      return result as string;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFRound : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'><ns prefix=SqlMath        name=http://udf.example/formatters/string /><input name='numeric_expression' desc='The expression of a numeric data type.' required='true' /><input name='length' desc='The precision to round the numeric expression to.' required='true' /><input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
    }

    public override string InvokeFunction(string[] prms) {
      if (prms.Length < 2) {
        throw ExceptionMessages.GetByKey("ROUND", "You must set at least two parameters.");
      }

      if (prms.Length > 3) {
        throw ExceptionMessages.GetByKey("ROUND", "You can set at most three parameters.");
      }

      // The input's own decimal count is taken from the raw text: the characters after the first
      // '.' are counted. For example, "3.14159" gives 5, and "12" gives 0.
      var decpoint = prms[0].IndexOf('.');
      var precision = 0;

      if (decpoint > -1) {
        precision = prms[0].Substring(decpoint + 1).Length;
      }

      double decimalNumber;

      // The value is parsed only after the precision is measured, because parsing loses how many
      // decimals were written.
      if (!UDFHelpers.ParseDouble(prms[0], out decimalNumber)) {
        UDFHelpers.ThrowParseDoubleException("ROUND", prms[0]);
      }

      int length;

      if (!UDFHelpers.ParseInt(prms[1], out length)) {
        UDFHelpers.ThrowParseIntException("ROUND", prms[1]);
      }

      var trunc = false;

      int function;

      // The third argument is optional. Any nonzero value selects truncation, while 0 or an
      // omitted argument selects the CutDouble path.
      if (prms.Length > 2) {
        if (!UDFHelpers.ParseInt(prms[2], out function)) {
          UDFHelpers.ThrowParseIntException("ROUND", prms[2]);
        }

        if (function != 0) {
          trunc = true;
        }
      }

      // The value is first passed through CutDouble with its own input precision, and only then
      // through the requested length.
      var newValue = UDFHelpers.CutDouble(precision, decimalNumber);

      if (trunc) {
        newValue = UDFHelpers.TruncToDouble(length, newValue);
      } else {
        newValue = UDFHelpers.CutDouble(length, newValue);
      }

      // A format of "#" alone writes an empty string for zero in .NET, so a zero result uses "0"
      // instead. For a nonzero value below 1, "#" writes no leading digit, so 0.5 with "#.0" gives
      // ".5".
      var format = newValue == 0 ? "0" : "#";

      if (precision > 0) {
        // The decimal part of the pattern depends on how many decimals the input text had, not on
        // the length argument, and it is built by UDFZero from "0" and that count.
        format = format + "." + new UDFZero().InvokeFunction(new string[] { "0", precision.ToString() });
      }

      // ToString with a custom format uses the current culture, so the decimal separator follows
      // it.
      var val = newValue.ToString(format);

      return val;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFRTrim : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://udf.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></mirorel:info>";
    }

    /// <summary>
    /// The instance is static, so it is created once and shared by every UDFRTrim object.
    /// </summary>
    static UDFRightTrim Func = new UDFRightTrim();

    public override string InvokeFunction(string[] prms) {
      if (prms.Length != 1) {
        throw ExceptionMessages.GetByKey(GetType().Name, "You must set one parameter.");
      }

      // The single argument is passed as the input value, and an empty array is passed as its
      // parameter list.
      return Func.InvokeFunction(prms[0], new string[0]) as string;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFSign : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=http://udf.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></mirorel:info>";
    }

    /// <summary>
    /// Because -0.0 compares equal to 0, it also gives "0".
    /// </summary>
    public override string InvokeFunction(string[] prms) {
      if (prms.Length != 1) {
        throw ExceptionMessages.GetByKey("SIGN", "You must set one parameter.");
      }

      double y;

      if (!UDFHelpers.ParseDouble(prms[0], out y)) {
        UDFHelpers.ThrowParseDoubleException("SIGN", prms[0]);
      }

      object artificial;

      // The sign is chosen by comparison only, and the result is one of three fixed strings.
      if (y == 0) {
        artificial = "0";
      } else if (y < 0) {
        artificial = "-1";
      } else {
        artificial = "1";
      }

      return (string)artificial;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFSin : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://udf.example/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></mirorel:info>";
    }

    public override string InvokeFunction(string[] prms) {
      if (prms.Length != 1) {
        throw ExceptionMessages.GetByKey("SIN", "You must set one parameter.");
      }

      double target;

      // The argument is taken as radians, and Math.Sin is applied without any conversion.
      if (!UDFHelpers.ParseDouble(prms[0], out target)) {
        UDFHelpers.ThrowParseDoubleException("SIN", prms[0]);
      }

      // Concatenating the double with "" calls its ToString, so the text uses the current
      // culture's number format.
      object result = "" + Math.Sin(target);

      return result as string;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFSmallDateTimeFromParts : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://udf.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></mirorel:info>";
    }


    /// <summary>
    /// The five parts are parsed in order, and the first one that fails decides which message is
    /// thrown.
    /// </summary>
    public override string InvokeFunction(string[] prms) {
      object result;

      if (prms.Length != 5) {
        throw ExceptionMessages.GetByKey(GetType().Name, "You must set five parameters.");
      }

      int year;
      try{
        year = ((string)prms[0])._ToInt32();
      }catch (Exception ex) {
        throw ExceptionMessages.GetByKey(GetType().Name, "Year is not a valid value.");
      }

      int month;
      try{
        month = prms[1]._ToInt32();
      }catch (Exception ex) {
        throw ExceptionMessages.GetByKey(GetType().Name, "Month is not a valid value.");
      }

      int day;
      try{
        day = prms[2]._ToInt32();
      }catch (Exception ex) {
        throw ExceptionMessages.GetByKey(GetType().Name, "Day is not a valid value.");
      }

      int hour;
      try{
        hour = prms[3]._ToInt32();
      }catch (Exception ex) {
        throw ExceptionMessages.GetByKey(GetType().Name, "Hour is not a valid value.");
      }

      int minutes;
      try{
        minutes = prms[4]._ToInt32();
      }catch (Exception ex) {
        throw ExceptionMessages.GetByKey(GetType().Name, "Minutes is not a valid value.");
      }

      // The parts are checked only by the DateTime constructor, which throws
      // ArgumentOutOfRangeException for values such as month 13 or day 30 in February; that
      // exception is not caught here. Seconds are always 0.
      result = (new DateTime(year, month, day, hour, minutes, 0)).DoString("yyyy-MM-dd HH:mm:ss");
      return result as string;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFSoundex : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://udf.example/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></mirorel:info>";
    }

    /// <summary>
    /// Builds a Soundex code: the first character is kept, then consonant groups are mapped to
    /// digits 1 to 6, and the result is cut or padded to four characters. For example, "Robert"
    /// gives "R163", and "Ashcraft" gives "A261" because the C after H repeats the S's code 2. The
    /// first character is not upper-cased, so "robert" gives "r163".
    /// </summary>
    public override string InvokeFunction(string[] prms) {
      if (prms.Length != 1) {
        throw ExceptionMessages.GetByKey(GetType().Name, "You must set one parameter.");
      }

      // Null input, and input that is only blanks, both give "0000" instead of a code.
      if (prms[0] == null) {
        return "0000";
      }

      // The trimmed text is written back into the caller's array.
      prms[0] = prms[0].Trim();

      if (prms[0].Length == 0) {
        return "0000";
      }

      // The first character is kept as it is. Its own code is only remembered, so a next letter
      // of the same group adds nothing.
      object result = "" + prms[0].Substring(0, 1);
      // Holds the code of the previous character, or "" when that character had no code and was
      // not H or W.
      var last = "";

      // The loop starts at index 0, so the first letter's code is computed and remembered, even
      // though its digit is removed below.
      for (var i = 0; i < prms[0].Length; i++) {
        // The loop stops as soon as four characters exist, so the rest of the input is never read.
        if (((string)result).Length >= 4) {
          break;
        }

        var actual = prms[0].Substring(i, 1);
        // The length before the switch marks where this character's digit, if any, begins.
        var before = ((string)result).Length;

        // The match ignores case, so letters of either case produce digits. Vowels and other
        // characters add nothing.
        switch (actual.ToUpperInvariant()) {
          case "B":
          case "F":
          case "P":
          case "V":
            result = (string)result + 1;
            break;
          case "C":
          case "G":
          case "J":
          case "K":
          case "Q":
          case "S":
          case "X":
          case "Z":
            result = (string)result + 2;
            break;
          case "D":
          case "T":
            result = (string)result + 3;
            break;
          case "L":
            result = (string)result + 4;
            break;
          case "M":
          case "N":
            result = (string)result + 5;
            break;
          case "R":
            result = (string)result + 6;
            break;
          default:
            break;
        }

        // A code equal to the one before it (also across H or W) is written once.
        var code = ((string)result).Substring(before);
        if (code.Length > 0 && (i == 0 || code == last)) {
          result = ((string)result).Substring(0, before);
        }
        // A vowel or other uncoded character clears the remembered code, so a repeated code after
        // it is written again. H and W leave it unchanged.
        if (code.Length > 0 || (actual.ToUpperInvariant() != "H" && actual.ToUpperInvariant() != "W")) {
          last = code;
        }
      }

      // Short results are padded with zeros. For example, "Lee" gives "L" and then "L000".
      while (((string)result).Length < 4) {
        result += "0";
      }

      return (string)result;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFSpace : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://udf.example/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></mirorel:info>";
    }

    public override string InvokeFunction(string[] prms) {
      if (prms.Length != 1) {
        throw ExceptionMessages.GetByKey(GetType().Name, "You must set one parameter.");
      }

      object result;

      // A null count gives an empty string rather than null.
      if (prms[0] == null){
        result = "";
      } else {
        var repeat = 0;
        try{
          // Parse failures leave the count at 0, and a zero or negative count also yields "",
          // because the loop never runs.
          repeat = ((string)prms[0])._ToInt32();
        }catch (Exception ex) {
        }

        result = "";
        // One space is appended per step, so a count of n yields exactly n spaces.
        while (repeat > 0) {
          result = (string)result + " ";
          repeat--;
        }
        result = (string)result;
      }

      return result as string;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFSqrt : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      object result = @"<mirorel:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://udf.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></mirorel:info>";
      return result as string;
    }

    public override string InvokeFunction(string[] prms) {
      // Only the first argument is read, and any extra arguments are ignored.
      if (prms.Length < 1) {
        throw ExceptionMessages.GetByKey("SQRT", "You must set one parameter.");
      }

      double squared;

      if (!UDFHelpers.ParseDouble(prms[0], out squared)) {
        UDFHelpers.ThrowParseDoubleException("SQRT", prms[0]);
      }

      // A negative input gives NaN from Math.Sqrt, and that value is formatted and returned rather
      // than rejected.
      object result = "" + Math.Sqrt(squared);

      return (string)result;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFSquare : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://udf.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></mirorel:info>";
    }

    public override string InvokeFunction(string[] prms) {
      if (prms.Length < 1) {
        throw ExceptionMessages.GetByKey("SQUARE", "You must set one parameter.");
      }

      double squared;

      if (!UDFHelpers.ParseDouble(prms[0], out squared)) {
        UDFHelpers.ThrowParseDoubleException("SQUARE", prms[0]);
      }

      // The product is not range-checked, so a large input such as 1e200 gives Infinity, which is
      // formatted as text.
      object result = "" + (squared * squared);

      return (string)result;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFStartsWith : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://udf.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></mirorel:info>";
    }

    /// <summary>
    /// The instance is static, so it is created once and shared by every UDFStartsWith object.
    /// </summary>
    static UDFStartsWithInsensitive Func = new UDFStartsWithInsensitive();

    public override string InvokeFunction(string[] prms) {
      if (prms.Length != 2) {
        throw ExceptionMessages.GetByKey(GetType().Name, "Two parameters are required.");
      }

      // The prefix is forwarded together with the texts "1" and "0", which match the 1 and 0
      // results that GetInfo describes.
      object result = Func.InvokeFunction(prms[0], new string[] { prms[1], "1", "0" });

      return (string)result;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFStr : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://udf.example/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></mirorel:info>";
    }

    /// <summary>
    /// Writes the integer part and as many decimals as the total length allows. When the integer
    /// part does not fit, the result is a row of asterisks.
    /// </summary>
    public override string InvokeFunction(string[] prms) {
      double number = 0;

      if (prms.Length < 1) {
        throw ExceptionMessages.GetByKey("STR", "You must set one parameter.");
      }

      if (prms.Length > 3) {
        throw ExceptionMessages.GetByKey("STR", "You can set at most three parameters.");
      }

      try {
        number = prms[0]._ToDouble();
      } catch (Exception ex) {
        throw ExceptionMessages.GetByKey("STR", "You must provide a number to convert.");
      }

      // The length defaults to 10 when only the number is given.
      var length = 10;
      if (prms.Length > 1) {
        // The value -1 is a fallback, so a length that fails to parse is reported by the negative
        // check below.
        length = -1;
        try {
          length = ((string)prms[1])._ToInt32();
        } catch (Exception ex) {
        }

        if (length < 0) {
          throw ExceptionMessages.GetByKey("STR", "You must specify a positive number for the length.");
        }
      }

      // A length of zero returns null before the number is formatted at all.
      if (length == 0) {
        return null;
      }

      // When no decimal count is given, the value stays -1, and the decimals <= 0 branch below
      // returns only the integer part.
      var decimals = -1;
      if (prms.Length > 2) {
        try {
          decimals = ((string)prms[2])._ToInt32();
        } catch (Exception ex) {
        }

        if (decimals < 0) {
          throw ExceptionMessages.GetByKey("STR", "You must provide a positive number for the decimal parameter.");
        }

        // Decimal counts above 16 are silently clamped to 16.
        if (decimals > 16) {
          decimals = 16;
        }
      }

      object prefix = "";
      // The sign takes one character of the length. The rest of the method works on the absolute
      // value and prepends "-" at the end.
      if (number < 0) {
        prefix = "-";
        number = Math.Abs(number);
        length--;
      }

      // The integer part comes from Math.Floor, so the fraction is dropped here and never carried
      // into it.
      var integer = ToInt64(Math.Floor(number));

      object artificial = "";
      // An integer part wider than the remaining length fills the whole width with '*'. For
      // example, STR(12345, 3) gives "***".
      if (ToString(integer).Length > length) {
        for (; length > 0; length--) {
          artificial = (string)artificial + "*";
        }

        return artificial as string;
      } else {
        artificial = ToString(integer);

        // After this step, the length holds the room left after the integer digits.
        length -= ((string)artificial).Length;

        // Without decimals, or with room for at most the point, only the integer part is returned.
        // For example, STR(123.9, 3) gives "123".
        if (decimals <= 0) {
          return (string)prefix + artificial;
        } else if (length <= 1) {
          return (string)prefix + artificial;
        } else {
          // One character of the remaining room is reserved for the decimal point.
          length--;
          artificial = (string)artificial + ".";

          var plus = number % 1;
          plus = ToDouble(decimals, plus);

          // The decimal count is capped by the room left, so STR(123.45, 6, 3) allows at most 2
          // decimals.
          var precision = Math.Min(length, decimals);

          // Adding 1 before scaling keeps leading zeros, and Substring(1) then drops the added
          // digit. For example, a fraction of 0.25 at precision 2 gives 125, then "25". A fraction
          // of 0.0625 gives 106.25, which becomes 106 and then "06".
          string result = (string)prefix + artificial + ToString(ToInt64((plus + 1) * Math.Pow(10, precision))).Substring(1);
          return result;
        }
      }
    }

    /// <summary>
    /// The cast to long truncates toward zero.
    /// </summary>
    static long ToInt64(double dbl) {
      var result = (long)dbl;

      return result;
    }

    static string ToString(long val) {
      object result = "" + val;

      return (string)result;
    }

    /// <summary>
    /// Hands the fraction and the decimal count to UDFHelpers.CutDouble and returns its result
    /// unchanged.
    /// </summary>
    static double ToDouble(int length, double dbl) {
      var result = UDFHelpers.CutDouble(dbl, length);

      return result;
    }
  }

  /// <summary>
  /// Provides user-defined functions (UDF) for the DataProvider.
  /// </summary>
  public class UDFStuff : UDFGroup, IUDFInfo {
    /// <summary>
    /// Gets the XML help metadata.
    /// </summary>
    /// <returns>The XML help metadata.</returns>
    public string GetInfo() {
      return @"<mirorel:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://udf.example/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></mirorel:info>";
    }

    public override string InvokeFunction(string[] prms) {
      object result;

      // A null argument array is rejected with the same message as a wrong argument count.
      if (prms == null || prms.Length != 4) {
        throw ExceptionMessages.GetByKey(GetType().Name, "You must set four parameters.");
      }

      if (prms[0] == null){
        result = null;
      } else {
        var input = prms[0];
        var text = prms[3];

        int start;
        try {
          // The start position is 1-based in the call and converted here to a 0-based index.
          start = ((string)prms[1])._ToInt32() - 1;
        } catch (Exception ex) {
          throw ExceptionMessages.GetByKey(GetType().Name, "You must specify an integer for the start position.");
        }

        int length;
        try {
          length = ((string)prms[2])._ToInt32();
        } catch (Exception ex) {
          throw ExceptionMessages.GetByKey(GetType().Name, "You must specify an integer for the length.");
        }

        // A null result is returned when the start lies outside 1 to the string length, or when
        // the length is negative.
        if (start < 0 || start >= ((string)input).Length || length < 0) {
          result = null;
        } else {
          // The Math.Min keeps the index passed to Right within the string when the deleted span
          // runs past its end. For example, "abcdef" with start 5 and length 10 passes 6. A null
          // replacement string concatenates as empty.
          result = ((string)input).Left(0, start) + (string)text + ((string)input).Right(Math.Min(((string)input).Length, start + length));
        }
      }

      return result as string;
    }
  }

}
