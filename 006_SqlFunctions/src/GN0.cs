/*
 * Implements scalar SQL functions, NCHAR through UPPER, each as a ValidatedFunctionBase subclass.
 * Each constructor passes the function's name and numeric settings to the base, and each Evaluate
 * takes the argument array and returns the result as an object. Every Evaluate runs
 * ValidateArguments before reading args, then converts values through the shared static
 * ValidatedFunctionBase.converter, each call giving its own fallback value. Errors are thrown as
 * the exception built by ErrorMessages.CreateError, while several functions return null for
 * out-of-range input instead. No class keeps instance state; only ROUND, which builds its format
 * with a REPLICATE instance, and SYSDATETIME, which delegates to CurrentTimestampFunction, reuse
 * other functions.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlFunctions {
  internal class NcharFunction : ValidatedFunctionBase {
    public NcharFunction() : 
        base("NCHAR", 16, 1, 1) {
    }
        
    /// <summary>
    /// Turns a numeric code into a one-character string, so 97 gives "a". A null argument gives a
    /// string holding the single character '\0'. A converted code outside 0..65535 gives null, and
    /// the converter's fallback of -1 lands there too.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return '\0' + "";
      }
      int code = ValidatedFunctionBase.converter.ToInt(args[0], -1);
      if (code < 0 || code > 65535) {
        return null;
      }
      return ((char)code) + "";
    }
  }

  internal class NegateFunction : ValidatedFunctionBase {
    public NegateFunction() : 
        base("NEGATE", -99, 1, 1) {
    }

    /// <summary>
    /// Dispatches on the boxed runtime type, so the argument must already be one of the six listed
    /// numeric types; a string such as "5" or a byte reaches the final throw. Int64, double, float
    /// and decimal keep their type. Int16 and Int32 are multiplied in int arithmetic, so an Int16
    /// input comes back as an int.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      if (args[0] is Int16) {
        Int16 value = (short)args[0];
        return -1*value;
      }
      else if (args[0] is Int32) {
        int value = (int)args[0];
        return -1*value;
      }
      else if (args[0] is Int64) {
        Int64 value = (long)args[0];
        return -1*value;
      }
      else if (args[0] is Double) {
        double value = (double)args[0];
        // Subtracting from zero instead of using unary minus makes 0.0 give positive zero rather
        // than -0.0.
        return 0.0 - value;
      }
      else if (args[0] is float) {
        float value = (float)args[0];
        return 0f - value;
      }
      else if (args[0] is decimal) {
        decimal value = (decimal)args[0];
        decimal zero = 0;
        return zero-value;
      }
      else throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Invalid dataTypes for Function NEGATE.", new object[0]), new object[0]);

    }
  }

  internal class OctetLengthFunction : ValidatedFunctionBase {
    public OctetLengthFunction() : 
        base("OCTET_LENGTH", 8, 1, 1) {
    }
        
    /// <summary>
    /// Counts the UTF-8 bytes of the text, not its characters: "abc" gives 3 while "é" gives 2. The
    /// converter's fallback of "" gives 0.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], "");
      try {
        return (int)(Encoding.UTF8.GetByteCount(text));
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("It doesn't support to convert the '{0}' to '{1}'.", new object[] {
                    args[0].GetType().ToString(), "BINARY"}), new object[0]);
      }
    }
  }
    
  internal class PatindexFunction : ValidatedFunctionBase {
    public PatindexFunction() : 
        base("PATINDEX", 11, 1, 2) {
    }
        
    /// <summary>
    /// Turns a LIKE-style pattern into a regular expression and returns the 1-based position of its
    /// first match in args[1]. It returns 0 when nothing matches and null for a null or empty
    /// pattern.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null || ValidatedFunctionBase.converter.ToStringValue(args[0], null).Length <= 0) {
        return null;
      }
      string pattern = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      bool leadingWildcard = false;
      bool trailingWildcard = false;
      if (pattern.StartsWith("%")) {
        leadingWildcard = true;
      }
      if (pattern.EndsWith("%")) {
        trailingWildcard = true;
      }
      // The '%' ends set the anchoring: "%ab%" becomes "ab" (anywhere in the text), "%ab" becomes
      // "ab$" (at the end) and "ab%" becomes "^ab" (at the start).
      if (leadingWildcard && trailingWildcard) {
        pattern = StringUtil.Substring(pattern, 1, pattern.Length - 1);
      }
      else if (leadingWildcard && (!trailingWildcard)) {
        pattern = StringUtil.SubstringFrom(pattern, 1) + "$";
      }
      else {
        if ((!leadingWildcard) && trailingWildcard) {
          pattern = "^" + StringUtil.Substring(pattern, 0, pattern.Length - 1);
        }
        else {
          // A pattern with '%' at neither end returns 0 without matching at all, even when it
          // equals the text.
          return 0;
        }
      }
      {
        var builder = new TextBuilder();
        for (int i = 0; i < pattern.Length; i++) {
          var ch = pattern[i];
          // '_' becomes ".+", which needs at least one character at that place. Every other
          // character, including any '%' inside the pattern, is copied into the regex as it is.
          if (ch == '_') {
            builder.Append(".+");
          }
          else {
            builder.Append(ch);
          }
        }
        pattern = builder.ToString();//regLike
      }
      // Singleline lets '.' match newline characters as well, so a '_' can span a line break.
      Regex regex = new Regex(pattern, RegexOptions.Singleline);
      Match match = regex.Match(ValidatedFunctionBase.converter.ToStringValue(args[1], null));
      if (match.Success) {
        // Match.Index is 0-based, hence the +1: "%lo%" against "hello" matches at index 2 and
        // returns 3.
        return match.Index + 1;
      }
      else {
        return 0;
      }
    }
  }

  internal class PiFunction2 : ValidatedFunctionBase {
    public PiFunction2() : 
        base("PI", 8, 0, 0) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      object result = 3.141592653589793;
      return result;
    }
  }

  internal class PowerFunction2 : ValidatedFunctionBase {
    public PowerFunction2() : 
        base("POWER", 8, 2, 2) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      // Both arguments must be non-null. The result is whatever Math.Pow gives, for example NaN
      // for a negative base with a fractional exponent.
      if (args[0] == null || args[1] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      double baseValue = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      double exponent = ValidatedFunctionBase.converter.ToDouble(args[1], 0.0);
      object result = Math.Pow(baseValue, exponent);
      return result;
    }
  }

  internal class QuarterFunction : ValidatedFunctionBase {
    public QuarterFunction() : 
        base("QUARTER", 12, 1, 1) {
    }
        
    /// <summary>
    /// Maps the month of the converted date to a quarter: months 1-3 give 1, 4-6 give 2, 7-9 give 3
    /// and 10-12 give 4. A month of 0 or less, or above 12, throws.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      DateValue date = ValidatedFunctionBase.converter.ToDate(args[0], new DateValue());
      int month = date.Month();
      if (month <= 0) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Month is not a valid value.", new object[0]), new object[0]);
      }
      if (month <= 3) {
        return 1;
      } else if (month <= 6) {
        return 2;
      } else if (month <= 9) {
        return 3;
      } else if (month <= 12) {
        return 4;
      } else {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Month is not a valid value.", new object[0]), new object[0]);
      }
    }
  }

  internal class QuotenameFunction : ValidatedFunctionBase {
    public QuotenameFunction() : 
        base("QUOTENAME", 16, 1, 2) {
    }
        
    /// <summary>
    /// Wraps a name in delimiters and doubles each closing delimiter inside it. A null name, an
    /// empty name or one longer than 128 characters gives null.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null || ValidatedFunctionBase.converter.ToStringValue(args[0], null).Length <= 0) {
        return null;
      }
      if (ValidatedFunctionBase.converter.ToStringValue(args[0], null).Length > 128) {
        return null;
      }
      string name = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      char quote;
      // Only the first character of the second argument counts. A missing, null or empty second
      // argument means ']'.
      if (((args.Length <= 1) || (args[1] == null)) || ValidatedFunctionBase.converter.ToStringValue(args[1], null).Length <= 0) {
        quote = ']';
      }
      else {
        quote = ValidatedFunctionBase.converter.ToStringValue(args[1], null)[0];
      }
      // '[' and ']' both select brackets: '[' opens, ']' closes, and only ']' is doubled, so "a]b"
      // gives "[a]]b]". Any other character is used on both sides, so "it's" with "'" gives
      // "'it''s'".
      if (quote == '[') {
        quote = ']';
      }
      var builder = new TextBuilder();
      if (quote == ']') {
        builder.Append('[');
      }
      else {
        builder.Append(quote);
      }
      for (int i = 0; i < name.Length; i++) {
        var ch = name[i];
        if (ch == quote) {
          builder.Append(ch).Append(ch);
        }
        else {
          builder.Append(ch);
        }
      }
      builder.Append(quote);
      return builder.ToString();
    }
  }

  internal class RadiansFunction2 : ValidatedFunctionBase {
    public RadiansFunction2() : 
        base("RADIANS", 8, 1, 1) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      double degrees = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      object result = (((double)(degrees*0.017453292519943295)));
      return result;
    }
  }

  internal class RandFunction2 : ValidatedFunctionBase {
    public RandFunction2() : 
        base("RAND", 8, 0, 1) {
    }
        
    /// <summary>
    /// With no argument the seed comes from SystemHelper.NowUnixMillis; with one argument, that
    /// value is the seed. A fresh Random is built on every call, so a given seed always returns the
    /// same value.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args.Length == 0) {
        return RandomFromClock();
      }
      int seed = ValidatedFunctionBase.converter.ToInt(args[0], 0);
      return RandomWithSeed(seed);
    }
        
    private double RandomFromClock() {
      double value = RandomWithSeed(SystemHelper.NowUnixMillis());
      return value;
    }
        
    private double RandomWithSeed(long seed) {
      // Casting the long seed to int keeps only its low 32 bits in the default unchecked context,
      // so a large value can become negative. Random accepts negative seeds.
      Random random = new Random((int)seed);
      double value = random.NextDouble();
      return (double)value;
    }
  }

  internal class ReplaceFunction2 : ValidatedFunctionBase {
    public ReplaceFunction2() : 
        base("REPLACE", 16, 3, 3) {
    }
        
    /// <summary>
    /// Any null argument or an empty source string gives null. An empty search pattern returns the
    /// replacement itself, so ('abc', '', 'x') gives "x". Only a non-empty pattern reaches
    /// Utilities.ReplaceIfNotEmpty.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null || args[1] == null ||args[2] == null) {
        return null;
      }
      string strExpression = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      if (Utilities.IsNullOrEmpty(strExpression)) {
        return null;
      }
      string strPattern = ValidatedFunctionBase.converter.ToStringValue(args[1], null);
      if (strPattern == "") {
        return ValidatedFunctionBase.converter.ToStringValue(args[2], null);
      }
      var result = Utilities.ReplaceIfNotEmpty(strExpression,strPattern,ValidatedFunctionBase.converter.ToStringValue(args[2], null));
      return result;
    }
  }

  internal class ReplicateFunction2 : ValidatedFunctionBase {
    public ReplicateFunction2() : 
        base("REPLICATE", 16, 2, 2) {
    }
        
    /// <summary>
    /// Repeats the text count times, so ('ab', 3) gives "ababab". A null text gives "" and a count
    /// below 1 gives null. The null check runs first, so a null text with count 0 still gives "".
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return "";
      }
      int count = 0;
      count = ValidatedFunctionBase.converter.ToInt(args[1], 0);
      if (count < 1) {
        return null;
      }
      var builder = new TextBuilder();
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      while (count > 0) {
        builder.Append(text);
        count--;
      }
      return builder.ToString();
    }
  }

  internal class ReverseFunction2 : ValidatedFunctionBase {
    public ReverseFunction2() : 
        base("REVERSE", 16, 1, 1) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return null;
      }
      var builder = new TextBuilder(ValidatedFunctionBase.converter.ToStringValue(args[0], null));
      return builder.Reverse().ToString();
    }
  }

  internal class RightFunction2 : ValidatedFunctionBase {
    public RightFunction2() : 
        base("RIGHT", 16, 2, 2) {
    }
        
    /// <summary>
    /// Returns the last count characters, so "hello" with 3 slices from 2 to 5 and gives "llo". A
    /// count past the length returns the whole text because the start is clamped to 0. A negative
    /// count throws.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return null;
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      int count = -1;
      count = ValidatedFunctionBase.converter.ToInt(args[1], 0);
      if (count < 0) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must provide a positive number for the characters to count.", new object[0]), new object[0]);
      }
      return StringUtil.Substring(text, Math.Max(0, text.Length-count), text.Length);
    }
  }

  internal class RoundFunction2 : ValidatedFunctionBase {
    public RoundFunction2() : 
        base("ROUND", 16, 2, 3) {
    }
        
    /// <summary>
    /// Returns a formatted string, not a number. The number of decimal places in the input's text
    /// form is kept in the output. ROUND(123.456, 1) has scale 3, rounds to 123.5 and formats with
    /// "#.000" as "123.500". A non-zero third argument truncates instead and gives "123.400".
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The date part cannot be null.", new object[0]), new object[0]);
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      int dotIndex = text.IndexOf('.');
      int scale = 0;
      if (dotIndex > -1) {
        scale = StringUtil.SubstringFrom(text, dotIndex + 1).Length;
      }
      double value = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      int digits = ValidatedFunctionBase.converter.ToInt(args[1], 0);
      bool truncate = false;
      if ((args.Length > 2) && (ValidatedFunctionBase.converter.ToInt(args[2], 0) != 0)) {
        truncate = true;
      }
      // The value is first rounded to its own scale. Digits at or above that scale then leave it
      // unchanged, and only smaller digits change it.
      value = RoundToDigits(scale, value);
      if (truncate) {
        value = TruncateToDigits(digits, value);
      }
      else {
        value = RoundToDigits(digits, value);
      }
      // A zero value uses "0" so it prints as "0" or "0.000"; "#" alone formats zero as an empty
      // string.
      string format = value == 0 ? "0" : "#";
      if (scale > 0) {
        // scale is at least 1 on this branch, so REPLICATE returns a run of zeros (such as "000"
        // for 3) and never null.
        format += "." + new ReplicateFunction2().Evaluate(new object[]{"0", scale + ""});
      }
      object result = value.ToString(format);
      return result;
    }
        
    /// <summary>
    /// Scales by 10^digits, rounds half away from zero and scales back. Negative digits round left
    /// of the point: 1234 with -2 becomes 12.34, then 12, then 1200.
    /// </summary>
    private double RoundToDigits(int digits, double value) {
      if (digits == 0) {
        return RoundHalfAwayFromZero(value);
      }
      else if (digits > 0) {
        double factor = Math.Pow(10.0, digits);
        return (RoundHalfAwayFromZero(value*factor))/factor;
      }
      else {
        double factor = Math.Pow(10.0, Math.Abs(digits));
        return RoundHalfAwayFromZero(value/factor)*factor;
      }
    }
        
    /// <summary>
    /// Rounds the magnitude and then restores the sign, so halves move away from zero: 2.5 gives 3
    /// and -2.5 gives -3.
    /// </summary>
    private double RoundHalfAwayFromZero(double value) {
      int sign = value < 0 ? -1 : 1;
      value = Math.Abs(value);
      double result = sign*Math.Floor(value + 0.5);
      return result;
    }
        
    /// <summary>
    /// Uses the same scaling as RoundToDigits, with Math.Truncate in place of rounding. 123.456 at
    /// 1 digit becomes 1234.56, then 1234, then 123.4; at -2 digits it becomes 1.23456, then 1,
    /// then 100.
    /// </summary>
    private double TruncateToDigits(int digits, double value) {
      if (digits == 0) {
        // Truncation goes toward zero: -2.5 at 0 digits gives -2.
        return Math.Truncate(value);
      }
      else if (digits > 0) {
        double factor = Math.Pow(10.0, digits);
        return Math.Truncate(value*factor)/(double)factor;
      }
      else {
        double factor = Math.Pow(10.0, Math.Abs(digits));
        return Math.Truncate(value/factor)*factor;
      }
    }
  }
    
  internal class RtrimFunction : ValidatedFunctionBase {
    public RtrimFunction() : 
        base("RTRIM", 16, 1, 1) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      object result = Utilities.TrimTrailing(ValidatedFunctionBase.converter.ToStringValue(args[0], null));
      return result;
    }
  }

  internal class SecondFunction : ValidatedFunctionBase {
    public SecondFunction() : 
        base("SECOND", 12, 1, 1) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      DateValue date = ValidatedFunctionBase.converter.ToDate(args[0], new DateValue());
      object result = date.Second();
      return result;
    }
  }

  internal class SignFunction : ValidatedFunctionBase {
    public SignFunction() : 
        base("SIGN", 11, 1, 1) {
    }
        
    /// <summary>
    /// Returns the int -1, 0 or 1 from the argument converted to double. The converter fallback
    /// here is 1.0, not 0.0. A null argument throws rather than giving null.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      double value = ValidatedFunctionBase.converter.ToDouble(args[0], 1.0);
      if (value == 0.0) {
        return 0;
      }
      else if (value < 0.0) {
        return -1;
      }
      else {
        return 1;
      }
    }
  }

  internal class SinFunction : ValidatedFunctionBase {
    public SinFunction() : 
        base("SIN", 8, 1, 1) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      // Math.Sin takes its argument in radians.
      double value = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      object result = (((double)Math.Sin(value)));
      return result;
    }
  }
    
  internal class SmallDateTimeFromPartsFunction : ValidatedFunctionBase {
    public SmallDateTimeFromPartsFunction() : 
        base("SMALLDATETIMEFROMPARTS", 6, 5, 5) {
    }
        
    /// <summary>
    /// Converts year, month, day, hour and minute each in its own try block, so a failed conversion
    /// is reported under that part's name. Seconds are always 0. No range check is made here; the
    /// values go straight to the DateValue constructor.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      int year = 0;
      try {
        year = ValidatedFunctionBase.converter.ToInt(args[0], 0);
        
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Year is not a valid value.", new object[0]), new object[0]);
      }
      int month = 0;
      try {
        month = ValidatedFunctionBase.converter.ToInt(args[1], 0);
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Month is not a valid value.", new object[0]), new object[0]);
      }
      int day = 0;
      try {
        day = ValidatedFunctionBase.converter.ToInt(args[2], 0);
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Day is not a valid value.", new object[0]), new object[0]);
      }
      int hour = 0;
      try {
        hour = ValidatedFunctionBase.converter.ToInt(args[3], 0);
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Hour is not a valid value.", new object[0]), new object[0]);
      }
      int minutes = 0;
      try {
        minutes = ValidatedFunctionBase.converter.ToInt(args[4], 0);
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Minutes is not a valid value.", new object[0]), new object[0]);
      }
      DateValue result = new DateValue(year, month, day, hour, minutes, 0);
      return result;
    }
  }

  internal class SoundexFunction : ValidatedFunctionBase {
    public SoundexFunction() : 
        base("SOUNDEX", 16, 1, 1) {
    }
        
    /// <summary>
    /// Builds a four-character code from the first character, upper-cased and kept as it is,
    /// followed by one digit for each later letter in the groups below. Vowels, H, W, Y and any
    /// other character add nothing, and repeated digits are all kept. "ROBERT" gives R, then 1 for
    /// B, 6 for R and 3 for T, so "R163"; "LEE" is padded to "L000".
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        // A null or empty input gives "0000".
        return "0000";
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      text = text.ToUpper();
      if (text.Length == 0) {
        return "0000";
      }
      string code = text[0]+"";
      for (int index = 1; index < text.Length; index++) {
        if (code.Length >= 4) {
          break;
        }
        char ch = text[index];
        switch (ch) {
        case 'B':
        case 'F':
        case 'P':
        case 'V':
          code = code + '1';
          break;
        case 'C':
        case 'G':
        case 'J':
        case 'K':
        case 'Q':
        case 'S':
        case 'X':
        case 'Z':
          code = code + '2';
          break;
        case 'D':
        case 'T':
          // Appending the int 3 to a string adds its text "3", the same as the char literals used
          // for the other groups.
          code = code + 3;
          break;
        case 'L':
          code = code + 4;
          break;
        case 'M':
        case 'N':
          code = code + 5;
          break;
        case 'R':
          code = code + 6;
          break;
        }
      }
      while (code.Length < 4) {
        code = code + '0';
      }
      return code;
    }
  }

  internal class SpaceFunction : ValidatedFunctionBase {
    public SpaceFunction() : 
        base("SPACE", 16, 1, 1) {
    }
        
    /// <summary>
    /// Returns count spaces. A null argument, a zero count or a negative count gives "".
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return "";
      }
      int count = 0;
      count = ValidatedFunctionBase.converter.ToInt(args[0], 0);
      string spaces = "";
      while (count > 0) {
        spaces = spaces + ' ';
        count--;
      }
      return spaces;
    }
  }

  internal class SqrtFunction : ValidatedFunctionBase {
    public SqrtFunction() : 
        base("SQRT", 8, 1, 1) {
    }
        
    /// <summary>
    /// Math.Sqrt returns NaN for a negative input rather than throwing.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      double value = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      object result = (((double)Math.Sqrt(value)));
      return result;
    }
  }

  internal class SquareFunction : ValidatedFunctionBase {
    public SquareFunction() : 
        base("SQUARE", 8, 1, 1) {
    }
        
    /// <summary>
    /// Squares in double arithmetic, so an integer argument also gives a double.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      double value = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      object result = (((double)(value*value)));
      return result;
    }
  }

  internal class StartsWithFunction : ValidatedFunctionBase {
    public StartsWithFunction() : 
        base("STARTSWITH", 11, 2, 2) {
    }
        
    /// <summary>
    /// Compares case-insensitively by upper-casing both strings. A null text returns the bool false
    /// and a null prefix throws. Otherwise the result is the int 1 or 0, and an empty prefix always
    /// gives 1.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return false;
      }
      if (args[1] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], "").ToUpper();
      string prefix = ValidatedFunctionBase.converter.ToStringValue(args[1], "").ToUpper();
      return (text.StartsWith(prefix)) ? 1 : 0;
    }
  }

  internal class StrFunction : ValidatedFunctionBase {
    public StrFunction() : 
        base("STR", 16, 1, 3) {
    }
        
    /// <summary>
    /// Formats a number into at most length characters (default 10), with an optional count of
    /// decimals capped at 16. A length of 0 gives null. A negative length or a negative decimals
    /// value throws.
    /// </summary>
    public override object Evaluate(object[] args) {
      double value = 0.0;
      this.ValidateArguments(args);
      try {
        value = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      } catch (Exception) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must provide a number to convert.", new object[0]), new object[0]);
      }
      int length = 10;
      if (args.Length > 1) {
        length = -1;
        length = ValidatedFunctionBase.converter.ToInt(args[1], 0);
        if (length < 0) {
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must specify a positive number for the length.", new object[0]), new object[0]);
        }
      }
      if (length == 0) {
        return null;
      }
      int decimals = -1;
      if (args.Length > 2) {
        decimals = ValidatedFunctionBase.converter.ToInt(args[2], 0);
        if (decimals < 0) {
          throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must provide a positive number for the decimal parameter.", new object[0]), new object[0]);
        }
        if (decimals > 16) {
          decimals = 16;
        }
      }
      string sign = "";
      if (value < 0.0) {
        sign = "-";
        value = Math.Abs(value);
        // The minus sign takes up one character of the length.
        length--;
      }
      var integerPart = ToLong(Math.Floor(value));
      var result = "";
      // If the integer digits do not fit, the result is length asterisks, so STR(12345, 3) gives
      // "***".
      if (ToText(integerPart).Length > length) {
        while (length-- > 0) {
          result = result + "*";
        }
        return result;
      }
      result = ToText(integerPart);
      length = length - result.Length;
      if (decimals <= 0) {
        return sign + result;
      }
      // Decimals are added only when at least two characters remain, one for the point and one for
      // a digit. With the default decimals of -1, the integer alone is returned.
      if (length <= 1) {
        return sign + result;
      }
      length--;
      result = result + ".";
      double fraction = value % 1;
      // Rounding can carry into the integer part. With 9.996 and 2 decimals the fraction rounds to
      // 1.0, so the integer text becomes "10", the fraction becomes 0, and the result is "10.00".
      fraction = RoundFraction(decimals, fraction);
      if (fraction >= 1.0) {
        fraction -= 1.0;
        result = ToText(integerPart + 1) + ".";
      }
      // Shows the smaller of the remaining space and decimals. STR(12.5, 6, 2): "12" leaves 4
      // characters, the point leaves 3, digits is 2, and the fraction 0.5 gives "12.50".
      int digits = Math.Min(length, decimals);
      // Adding 1 before scaling keeps leading zeros in the fraction. The leading "1" is then cut
      // off. With 0.05 and 2 digits: 1.05*100 = 105, and "105" becomes "05".
      return sign + result + ToText(ToLong((fraction + 1) * Math.Pow(10.0, digits))).Substring(1);
    }
        
    /// <summary>
    /// The cast truncates toward zero. Both callers pass values that are not negative, so here it
    /// behaves as a floor.
    /// </summary>
    private static long ToLong(double value) {
      long result = (long)value;
      return result;
    }
        
    private static string ToText(long value) {
      string result = value + "";
      return result;
    }
        
    /// <summary>
    /// Math.Round with a digit count uses round-half-to-even by default, unlike the
    /// half-away-from-zero rounding in ROUND.
    /// </summary>
    private static double RoundFraction(int decimals, double value) {
      double result = Math.Round(value, decimals);
      return (double)result;
    }
  }

  internal class StrToDateFunction : ValidatedFunctionBase {
    public StrToDateFunction() : 
        base("STRTODATE", 6, 2, 2) {
    }
        
    /// <summary>
    /// Parses args[0] with the exact format in args[1] through DateValue.ParseExact. A null text
    /// and any exception from parsing both end in the same error.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Convert String to Date fail.", new object[0]), new object[0]);
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], "");
      string format = ValidatedFunctionBase.converter.ToStringValue(args[1], "");
      try {
        DateValue date = DateValue.ParseExact(text, format);
        return date;
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Convert String to Date fail.", new object[0]), new object[0]);
      }
    }
  }

  internal class StuffFunction : ValidatedFunctionBase {
    public StuffFunction() : 
        base("STUFF", 16, 4, 4) {
    }
        
    /// <summary>
    /// Deletes length characters starting at the 1-based start and inserts the replacement there.
    /// STUFF('abcdef', 2, 3, 'XY') keeps "a", adds "XY" and resumes at index 4, giving "aXYef". A
    /// length past the end removes the rest of the text.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return null;
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      string replacement = ValidatedFunctionBase.converter.ToStringValue(args[3], null);
      int start;
      try {
        start = ValidatedFunctionBase.converter.ToInt(args[1], 0) - 1;
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must specify an integer for the start position.", new object[0]), new object[0]);
      }
      int length;
      try {
        length = ValidatedFunctionBase.converter.ToInt(args[2], 0);
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must specify an integer for the length.", new object[0]), new object[0]);
      }
      // A start below 1 or past the last character, or a negative length, gives null. A length of
      // 0 inserts without deleting anything.
      if (((start < 0) || (start >= text.Length)) || (length < 0)) {
        return null;
      }
      string result = StringUtil.Substring(text, 0, start) + replacement + StringUtil.SubstringFrom(text, Math.Min(text.Length, start+length));
      return result;
    }
  }

  internal class SubstringFunction : ValidatedFunctionBase {
    public SubstringFunction() : 
        base("SUBSTRING", 16, 3, 3) {
    }
        
    /// <summary>
    /// Takes length characters from a 1-based start, so ('hello', 2, 3) gives "ell". A start below
    /// 1 moves to the first character without shortening the length, so ('hello', 0, 2) gives "he".
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return null;
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      int start = -1;
      start = ValidatedFunctionBase.converter.ToInt(args[1], 0) - 1;
      if (start < 0) {
        start = 0;
      }
      // A start past the end returns "" before the length is read. A negative length is therefore
      // rejected only when the start is in range.
      if (start >= text.Length) {
        return "";
      }
      int length = -1;
      length = ValidatedFunctionBase.converter.ToInt(args[2], 0);
      if (length < 0) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must specify a positive number for the length.", new object[0]), new object[0]);
      }
      string result = StringUtil.Substring(text, start, Math.Min(text.Length, start + length));
      return result;
    }
  }

  internal class SysDateTimeFunction : ValidatedFunctionBase {
    public SysDateTimeFunction() : 
        base("SYSDATETIME", 6, 0, 0) {
    }
        
    /// <summary>
    /// Passes the same argument array to a new CurrentTimestampFunction and returns its result.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      CurrentTimestampFunction timestamp = new CurrentTimestampFunction();
      object result = timestamp.Evaluate(args);
      return result;
    }
  }

  internal class SysUtcDateTimeFunction : ValidatedFunctionBase {
    public SysUtcDateTimeFunction() : 
        base("SYSUTCDATETIME", 6, 0, 0) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      object result = DateValue.CreateNow().ToUtcValue();
      return result;
    }
  }

  internal class TanFunction : ValidatedFunctionBase {
    public TanFunction() : 
        base("TAN", 8, 1, 1) {
    }
        
    /// <summary>
    /// Math.Tan takes its argument in radians. A null argument throws.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
      }
      double value = ValidatedFunctionBase.converter.ToDouble(args[0], 0.0);
      object result = (((double)Math.Tan(value)));
      return result;
    }
  }

  internal class TimeFromPartsFunction : ValidatedFunctionBase {
    public TimeFromPartsFunction() : 
        base("TIMEFROMPARTS", 16, 5, 5) {
    }
        
    /// <summary>
    /// Builds a time string, not a date value, from hour, minute, second, fraction and precision.
    /// Each part is converted in its own try block so the error names the part that failed. Every
    /// part except the fraction is then range-checked.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      int hour, minute, second, fraction, precision;
      try {
        hour = ValidatedFunctionBase.converter.ToInt(args[0], 0);
        
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Hour is not a valid value.", new object[0]), new object[0]);
      }
      try {
        minute = ValidatedFunctionBase.converter.ToInt(args[1], 0);
        
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Minutes is not a valid value.", new object[0]), new object[0]);
      }
      try {
        second = ValidatedFunctionBase.converter.ToInt(args[2], 0);
        
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Seconds is not a valid value.", new object[0]), new object[0]);
      }
      try {
        fraction = ValidatedFunctionBase.converter.ToInt(args[3], 0);
        
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Fraction is not valid.", new object[0]), new object[0]);
      }
      try {
        precision = ValidatedFunctionBase.converter.ToInt(args[4], 0);
      } catch (Exception ex) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Precision parameter is not valid.", new object[0]), new object[0]);
      }
      if (!(((hour >= 0) && (hour <= 23)))) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Value of hour does not fall into the valid range.", new object[0]), new object[0]);
      }
      if (!(((minute >= 0) && (minute <= 59)))) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Value of minute does not fall into the valid range.", new object[0]), new object[0]);
      }
      if (!(((second >= 0) && (second <= 59)))) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Value of seconds does not fall into the valid range.", new object[0]), new object[0]);
      }
      if (!(((precision >= 0) && (precision <= 7)))) {
        throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Value of precision does not fall into the valid range.", new object[0]), new object[0]);
      }
      // The parts are joined without zero padding, so (9, 5, 0, 5, 3) gives "9:5:0.005".
      string time = hour + ":" + minute + ":" + second;
      string fractionText = fraction + "";
      // The fraction digits are padded on the left up to the precision, so 5 with precision 3
      // gives "005". Longer digits are cut to the precision, not rounded, and a precision of 0
      // drops the fraction.
      if (precision > fractionText.Length) {
        int padding = precision - fractionText.Length;
        while (padding > 0) {
          fractionText = "0" + fractionText;
          padding--;
        }
      }
      else {
        if (precision <= 0) {
          fractionText = "";
        }
        else {
          fractionText = StringUtil.Substring(fractionText, 0, precision);
        }
      }
      if (fractionText.Length > 0) {
        time = time + "." + fractionText;
      }
      object result = time;
      return result;
    }
  }

  internal class ToStringFunction : ValidatedFunctionBase {
    public ToStringFunction() : 
        base("TOSTRING", 16, 1, 1) {
    }
        
    /// <summary>
    /// The length check returns "" for an empty array instead of indexing past it.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args != null && args.Length > 0) {
        return ValidatedFunctionBase.converter.ToStringValue(args[0], "");
      }
      else {
        return "";
      }
    }
  }
    
  internal class TrimFunction : ValidatedFunctionBase {
    public TrimFunction() : 
        base("TRIM", 16, 1, 1) {
    }
        
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], null);
      // A null conversion result gives "". string.Trim removes white space from both ends.
      object result = text == null ? "" : text.Trim();
      return result;
    }
  }

  internal class UnicodeFunction : ValidatedFunctionBase {
    public UnicodeFunction() : 
        base("UNICODE", 11, 1, 1) {
    }
        
    /// <summary>
    /// Returns the UTF-16 code unit of the first character as an int, so "abc" gives 97. A null
    /// argument gives 0.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return 0;
      }
      return ((int)ValidatedFunctionBase.converter.ToStringValue(args[0], null)[0]);
    }
  }

  internal class UpperFunction : ValidatedFunctionBase {
    public UpperFunction() : 
        base("UPPER", 16, 1, 1) {
    }
        
    /// <summary>
    /// Null stays null. ToUpper follows the current culture's casing rules, as it does in SOUNDEX
    /// and STARTSWITH.
    /// </summary>
    public override object Evaluate(object[] args) {
      this.ValidateArguments(args);
      if (args[0] == null) {
        return null;
      }
      string text = ValidatedFunctionBase.converter.ToStringValue(args[0], "");
      return text.ToUpper();
    }
  }
}
