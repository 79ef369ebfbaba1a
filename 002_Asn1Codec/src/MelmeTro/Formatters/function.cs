/*
 * Implements SQL-style string and math functions as formatter classes that take their arguments as
 * an array of strings and return the result as a string. The abstract function class defines the
 * one-array Format that each subclass overrides. It also has a two-array overload that puts a
 * leading argument list before the rest and sends the merged array to that override. Each subclass
 * also exposes Info, which returns a markup description built around one of the shared namespace
 * constants. Numeric functions parse their input through ValueConverter into a one-element buffer
 * and report bad input through ValueConverter or MessageFactory. charindex and contains2 pass
 * their work to shared static instances of other formatters.
 */
using System;
using System.Collections.Generic;
using Asn1Codec;

 
namespace MelmeTro.Formatters
{
  /// <summary>
  /// Base for every formatter here. Subclasses only implement Format(string[]), and the two-array
  /// overload builds on it.
  /// </summary>
  public abstract class function
  {
    /// <summary>
    /// These constants are spliced into each subclass's Info markup to tag the function as a string
    /// or math function.
    /// </summary>
    public const string FSQLSTRING = "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />";
    public const string FSQLDATE   = "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />";
    public const string FSQLMATH   = "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />";
    public abstract string Format(string[] param);
    /// <summary>
    /// Values from aval come first, then those from param. For example, aval {"abc"} and param
    /// {"b", "2"} give {"abc", "b", "2"}. aval may be null or empty, but param is read without a
    /// null check.
    /// </summary>
    public string Format(string[] aval, string[] param)
    {
      List<String> allParams = new List<string>();
      if(aval != null && aval.Length > 0)
      {
        foreach(String aval2 in aval)
          allParams.Add(aval2);
      }
      if(param.Length > 0)
      {
        foreach(String _p in param)
          allParams.Add(_p);
      }
      String[] ret = new String[0];
      ret = allParams.ToArray();
      string val = Format(ret);
      return val;
    }
  }

  //SQLMath functions.
  public class abs2 : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'>" + FSQLMATH + "<input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
      return ret;
    }
    /// <summary>
    /// Exactly one parameter is required. The value is parsed as a double, and Math.Abs is applied
    /// to it. String concatenation formats the result with the double's default ToString, so "-2.5"
    /// comes back as "2.5".
    /// </summary>
    public override string Format(string[] param)
    {
      if (param.Length != 1)
        throw MessageFactory.CreateException("ABS", "You must set one parameter.", new object[0]);
      double[] param_val1 = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], param_val1))
        ValueConverter.ThrowNumberCastError("ABS", param[0]);

      string val = "" + Math.Abs(param_val1[0]);
      return val;
    }
  }
  public class acos : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'>" + FSQLMATH + "<input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      if (param.Length != 1)
        throw MessageFactory.CreateException("ACOS", "You must set one parameter.", new object[0]);
      float[] param_val1 = new float[1];
      if (!ValueConverter.TryParseFloat(param[0], param_val1))
        ValueConverter.ThrowFloatCastError("ACOS", param[0]);
      // Both bounds are inclusive, so -1 and 1 are accepted. For example, 1 returns the text of
      // Math.Acos(1), which is 0. Any value outside that range makes the method return null
      // instead of a number.
      if(!(-1.0f > param_val1[0]) && !(param_val1[0] > 1.0f))
      {
        String val = "" + Math.Acos(param_val1[0]);
        return val;
      }

      else
        return null;
    }
  }
  public class asin : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'>" + FSQLMATH + "<input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      if (param.Length != 1)
        throw MessageFactory.CreateException("ASIN", "You must set one parameter.", new object[0]);
      // Inputs outside -1 to 1 return null, not an error.
      double[] param_val1 = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], param_val1))
        ValueConverter.ThrowNumberCastError("ASIN", param[0]);

      // The bounds are inclusive. For example, 1.0 passes and gives Math.Asin(1.0), which is about
      // 1.5708.
      if (param_val1[0] < -1.0 || param_val1[0] > 1.0)
        return null;
      string val = "" + Math.Asin(param_val1[0]);
      return val;
    }
  }
  public class atan : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'>" + FSQLMATH + "<input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      if (param.Length != 1)
        throw MessageFactory.CreateException("ATAN", "You must set one parameter.", new object[0]);
      double[] param_val1 = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], param_val1))
        ValueConverter.ThrowNumberCastError("ATAN", param[0]);
      string val = "" + Math.Atan(param_val1[0]);
      return val;
    }
  }
  public class atn2 : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'>" + FSQLMATH + "<input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
      return ret;
    }
    /// <summary>
    /// Both arguments are parsed one after the other into the same one-element buffer. Each is
    /// passed to ThrowPositiveRequired when it is below zero. The first is copied into x before the
    /// buffer is reused, and x and y are then passed to Math.Atan2 in that order.
    /// </summary>
    public override string Format(string[] param)
    {
      if (param.Length != 2)
        throw MessageFactory.CreateException("ATN2", "Two parameters are required.", new object[0]);
      double[] param_val1 = new double[1];
      double x;
      double y;
      if (!ValueConverter.TryParseDouble(param[0], param_val1))
        ValueConverter.ThrowNumberCastError("ATN2", param[0]);
      if (param_val1[0] < 0)
        ValueConverter.ThrowPositiveRequired("ATN2", param[0]);
      x = param_val1[0];
      if (!ValueConverter.TryParseDouble(param[1], param_val1))
        ValueConverter.ThrowNumberCastError("ATN2", param[1]);
      if (param_val1[0] < 0)
        ValueConverter.ThrowPositiveRequired("ATN2", param[1]);
      y = param_val1[0] ;
      string val = "" + Math.Atan2(x, y);
      return val;
    }
  }
  public class ceiling2 : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'>" + FSQLMATH + "<input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      // Unlike the exact-count checks in ABS or ATAN, this check only sets a minimum. Only
      // param[0] is read, and any further parameters are ignored. The result is whatever
      // ValueConverter.Normalize returns for the parsed value.
      if (param.Length < 1)
        throw MessageFactory.CreateException("CEILING", "At least one parameter is required.", new object[0]);
      double[] param_val1 = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], param_val1))
        ValueConverter.ThrowNumberCastError("CEILING", param[0]);
      string val = "" + ValueConverter.Normalize(param_val1[0]);
      return val;
    }
  }
  public class cos : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'>" + FSQLMATH + "<input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      // As with CEILING, extra parameters pass the check and are not read.
      if (param.Length < 1)
        throw MessageFactory.CreateException("COS", "You must set one parameter.", new object[0]);
      double[] param_val1 = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], param_val1))
        ValueConverter.ThrowNumberCastError("COS", param[0]);
      string val = "" + Math.Cos(param_val1[0]);
      return val;
    }
  }
  public class cot : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'>" + FSQLMATH + "<input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      if (param.Length < 1)
        throw MessageFactory.CreateException("COT", "You must set one parameter.", new object[0]);
      double[] param_val1 = new double[1];
      if (!ValueConverter.TryParseDouble(param[0], param_val1))
        ValueConverter.ThrowNumberCastError("COT", param[0]);
      // The cotangent is computed as cosine divided by sine of the same angle. This is double
      // division, so a zero sine yields an infinite or NaN value rather than an exception.
      string val = "" + ((Math.Cos(param_val1[0])) / (Math.Sin(param_val1[0])));
      return val;
    }
  }
  public class ascii : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'>" + FSQLSTRING + "<input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      // No parameters, a null first parameter or an empty string all give "0". Otherwise the
      // UTF-16 code of the first character is returned, so "Hello" gives "72".
      if (param.Length <= 0 || param[0] == null || param[0].Length == 0)
        return "" + 0;
      char firstc = param[0][0];
      return "" + (int)firstc;
    }
  }
  public class char2 : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'>" + FSQLSTRING + "<input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      if (param.Length != 1)
        throw new MIRORELException("CHAR", MessageFactory.GetMessage("You must set one parameter.", new object[0]));
      // A null argument returns a one-character string holding the character with code 0, not
      // null.
      if(param[0] == null)
        return "" + (char)0;
      // Starting at -1 means text that Int32.Parse rejects fails the range check below and returns
      // null. For example, "65" gives "A", while "300" and "abc" both give null.
      int val = -1;
      try
      {
        val = Int32.Parse(param[0]);
      }
      catch (Exception) {}

      if (val >= 0 && val <= 255)
        return "" + (char)(val);
      return null;
    }
  }
  public class charindex : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'>" + FSQLSTRING + "<input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
      return ret;
    }
    /// <summary>
    /// A single static searcher serves every charindex instance.
    /// </summary>
    static lfind searcher = new lfind();
    public override string Format(string[] param)
    {
      if (param.Length < 2)
        throw MessageFactory.CreateException(this.GetType().Name, "You must set at least two parameters.", new object[0]);
      if (param.Length > 3)
        throw MessageFactory.CreateException(this.GetType().Name, "You can set at most three parameters.", new object[0]);
      string result;
      // The search string, param[1], is passed as the first argument. It is followed by the string
      // to find and, when given, the start location, so the order is the reverse of the CHARINDEX
      // signature.
      if (param.Length == 2)
        result = searcher.Format(param[1], new string[] { param[0] });
      else
        result = searcher.Format(param[1], new string[] { param[0], param[2] });
      return result;
    }
  }
  public class concat : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'>" + FSQLSTRING + "<input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></mirorel:info>";
      return ret;
    }
    public override string Format(string[] param)
    {
      // string.Join with an empty separator treats null elements as empty strings, and an empty
      // param array gives "". No minimum count is enforced, even though Info lists two required
      // inputs.
      string val = string.Join("", param);
      return val;
    }
  }
  public class contains2 : function, MIRORELFormatter
  {
    public string Info()
    {
      string ret = "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'>" + FSQLSTRING + "<input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/><output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></mirorel:info>";
      return ret;
    }
    static contains CONTAINS = new contains();
    public override string Format(string[] param)
    {
      if (param.Length != 2)
        throw MessageFactory.CreateException(this.GetType().Name, "Two parameters are required.", new object[0]);
      // The shared contains instance gets the search string first, then the string to find, then
      // the literals "1" and "0". These match the 1 or 0 result that Info describes.
      string val = CONTAINS.Format(param[0], new string[] { param[1], "1", "0" });
      return val;
    }
  }
}
