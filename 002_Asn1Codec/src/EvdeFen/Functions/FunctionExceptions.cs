/*
 * Collects the error texts used by the query functions and builds the exceptions they throw. The
 * text of each constant is both the message and its own key in a table that the constructor fills
 * once, for the single static INSTANCE. A function first calls LocalizedMessage to turn a key into
 * text, then Exception to wrap that text in a MIRORELException under a code, as FLOOR, HEX,
 * INDEXOF and ISDATE do with INVALID_PARAM. GetLocalizedString answers lookups against the table
 * for the fallback language only.
 */
using System;
using MelmeTro;
using Asn1Codec;

namespace EvdeFen.Functions {
  /// <summary>
  /// Holds the error messages of the functions and creates the exceptions
  /// that the functions throw.
  /// </summary>
  /// <seealso cref="MIRORELException"/>
  /// <seealso cref="DbFunction"/>
  public class FunctionExceptions : ResourceBase {

    /*** BEGIN ERROR MSGS ***/
    
    /** Typical parameter messages **/
    public const String INVALID_PARAM ="The parameter is not a valid value.";
    public const String CONVERT_DATE_FAIL = "Convert String to Date fail.";
    /// <summary>
    /// XML_EXCEPTION, INVAILD_PATH, INVAILD_EXPRESS, INVAILD_NUMERIC, REQUIRES_PARAMS,
    /// INVALID_CONVERSION and INVALID_DATETIME_WITH_PARAMS hold numbered placeholders, so callers
    /// pass the values in args to LocalizedMessage or Exception; for example INVAILD_PATH needs two
    /// values, one for {0} and one for {1}.
    /// </summary>
    public const String XML_EXCEPTION = "{0}  For xpath = {1}.";
    public const String INVAILD_PATH = "Invalid path :{0}, {1}.";
    public const  String INVAILD_EXPRESS = "Invalid expression syntax {0}.";
    public const String INVAILD_NUMERIC = "The value {0} is not a numeric.";
    public const String REQUIRES_PARAM = "The parameters can't be null.";
    public const String REQUIRES_PARAMS = "You must set {0} to {1} parameters.";
    public const String INVALID_CONVERSION = "It doesn't support to convert the '{0}' to '{1}'.";
    public const String REQUIRES_ONE_PARAM = "You must set one parameter.";
    public const String REQUIRES_TWO_PARAMS = "Two parameters are required.";
    public const String REQUIRES_THREE_PARAMS = "You must set three parameters.";
    public const String REQUIRES_FOUR_PARAMS = "You must set four parameters.";
    public const String REQUIRES_FIVE_PARAMS = "You must set five parameters.";
    public const String REQUIRES_SEVEN_PARAMETERS = "You must set seven parameters.";
    public const String REQUIRES_EIGHT_PARAMETERS = "Eight parameters are required.";

    public const String AT_LEAST_ONE_PARAM = "At least one parameter is required.";
    public const String AT_LEAST_TWO_PARAMS = "You must set at least two parameters.";

    public const String AT_MOST_TWO_PARAMS = "You must set two parameters.";
    public const String AT_MOST_THREE_PARAMS = "You can set at most three parameters.";

    //ASCII
    public const String CONVERT = "You must provide a number to convert.";
    public const String POSITIVE_LEN = "You must specify a positive number for the length.";

    public const String POSITIVE_DECIMAL = "You must provide a positive number for the decimal parameter.";
    //Char, substring, padding
    public const String START_INT = "You must specify an integer for the start position.";
    public const String LENGTH_INT = "You must specify an integer for the length.";
    //Replicate
    public const String POSITIVE_REPEAT = "You must provide a positive number for the repeat count.";

    public const String POSITIVE_COUNT = "The count value requires a positive number.";
    //Charindex
    public const String POSITIVE_CHAR_COUNT = "You must provide a positive number for the characters to count.";


    /** DateTime Messages    **/
    public const String NOARGS  = "No parameters are accepted.";
    public const String INVALID_YEAR = "Year is not a valid value.";
    public const String INVALID_MONTH = "Month is not a valid value.";
    public const String INVALID_DAY = "Day is not a valid value.";
    public const String NULL_DATEPART = "The date part cannot be null.";
    public const String INVALID_DATETIME = "Invalid date-time string.";
    public const String TZOFFSET_UNSUPPORTED = "TZoffset is not yet supported.";
    public const String INVALID_DATEPART = "Invalid date-part string.";
    
    //datefirst
    public const String DATEFIRST_INT_RANGE = "The datefirst parameter must be an integer from 1 to 7.";
    
    //time-zone-offset
    public const String INVALID_HOUR = "Hour is not a valid value.";
    public const String INVALID_MINUTE = "Minutes is not a valid value.";
    public const String INVALID_SECONDS = "Seconds is not a valid value.";
    public const String INVALID_FRACTION = "Fraction is not valid.";

    //DateTime functions
    public const String INVALID_PRECISION = "Precision parameter is not valid.";
    public const String INVALID_MILLISECONDS = "Milliseconds are not a valid value.";
    //DateTime functions
    public const String INVALID_START_DATE = "The value for start_date is not a valid date.";
    public const String MONTH_TO_ADD_INT = "The value for month_to_add must be an integer.";
    public const String HOUR_OUT_OF_RANGE = "Value of hour does not fall into the valid range.";
    public const String MINUTE_OUT_OF_RANGE = "Value of minute does not fall into the valid range.";
    public const String SECOND_OUT_OF_RANGE = "Value of seconds does not fall into the valid range.";
    public const String PRECISION_OUT_OF_RANGE = "Value of precision does not fall into the valid range.";
    public const String INVALID_DATETIME_WITH_PARAMS = "The value is not a valid datetime. Provided [{0}].";
    public const String YEAR_UNSUPPORTED = "Year is not yet supported.";
    public const String QUARTER_UNSUPPORTED = "Quarter is not yet supported.";
    public const String MONTH_UNSUPPORTED = "Month is not yet supported.";
    public const String DAYOFYEAR_UNSUPPORTED = "Dayofyear is not yet supported.";
    public const String WEEK_UNSUPPORTED = "Week is not yet supported.";
    public const String WEEKDAY_UNSUPPORTED = "Weekday is not yet supported.";
    public const String MICROSECOND_UNSUPPORTED = "Microsecond is not yet supported.";
    public const String NANOSECOND_UNSUPPORTED = "Nanosecond is not yet supported.";
    public const String INVALID_DATEPART_WITH_PARAMS = "Invalid date part string [{0}],";
    
    /** DATEADD **/
    public const String WRONG_INT_SPEC = "Wrong interval specified.";

    /* datatype */
    public const String INVALID_DATATYPE_FOR_NEGATE = "Invalid dataTypes for Function NEGATE.";

    /*** END ERROR MSGS ***/

    private TypedHashtable<string, string> messages = null;

    /// <summary>
    /// Built once by the static initializer, and both static helpers pass this instance. The
    /// constructor is protected, so outside code and subclasses reach the table through this field.
    /// The field is public and writable, so assigning another instance changes what every later
    /// LocalizedMessage and Exception call hands to LocalizationContext.
    /// </summary>
    public static FunctionExceptions INSTANCE = new FunctionExceptions();

    /// <summary>
    /// Registers the messages of the functions.
    /// </summary>
    protected FunctionExceptions() : base()
    {
      // The table is filled here in the constructor, so it is complete as soon as INSTANCE exists,
      // and that happens before either static helper can read INSTANCE.
      messages = new TypedHashtable<string, string>();

      // add messages to main
      messages.Put(INVALID_PARAM, INVALID_PARAM);
      messages.Put(CONVERT_DATE_FAIL, CONVERT_DATE_FAIL);
      messages.Put(XML_EXCEPTION, XML_EXCEPTION);
      messages.Put(INVAILD_PATH, INVAILD_PATH);
      messages.Put(INVAILD_EXPRESS, INVAILD_EXPRESS);
      messages.Put(INVAILD_NUMERIC, INVAILD_NUMERIC);
      messages.Put(REQUIRES_PARAM, REQUIRES_PARAM);
      messages.Put(REQUIRES_PARAMS, "");
      messages.Put(INVALID_CONVERSION, INVALID_CONVERSION);
      messages.Put(REQUIRES_ONE_PARAM, "");
      messages.Put(REQUIRES_TWO_PARAMS, "");
      messages.Put(REQUIRES_THREE_PARAMS, "");
      messages.Put(REQUIRES_FOUR_PARAMS, "");
      messages.Put(REQUIRES_FIVE_PARAMS, "");
      messages.Put(REQUIRES_SEVEN_PARAMETERS, "");
      messages.Put(REQUIRES_EIGHT_PARAMETERS, "");
      messages.Put(AT_LEAST_ONE_PARAM, "");
      messages.Put(AT_LEAST_TWO_PARAMS, "");
      messages.Put(AT_MOST_TWO_PARAMS, "");
      messages.Put(AT_MOST_THREE_PARAMS, "");
      messages.Put(CONVERT, "");
      messages.Put(POSITIVE_LEN, "");
      messages.Put(POSITIVE_DECIMAL, "");

      messages.Put(START_INT, "");

      messages.Put(LENGTH_INT, "");


      messages.Put(POSITIVE_REPEAT, "");


      messages.Put(POSITIVE_COUNT, "");

      messages.Put(POSITIVE_CHAR_COUNT, "");

      /** DateTime Messages **/
      messages.Put(INVALID_YEAR, "");
      messages.Put(INVALID_MONTH, "");
      messages.Put(INVALID_DAY, "");
  
      messages.Put(NULL_DATEPART, "");
      messages.Put(INVALID_DATETIME, "");
  
      messages.Put(TZOFFSET_UNSUPPORTED, "");
  
      // POSITIVE_LEN is put a second time with the same empty value, so the table holds the same
      // content whichever put is kept.
      messages.Put(POSITIVE_LEN, "");

      messages.Put(NOARGS, "");

      messages.Put(INVALID_DATEPART, "");
  
      messages.Put(DATEFIRST_INT_RANGE, "");
      messages.Put(INVALID_HOUR, "");
      messages.Put(INVALID_SECONDS, "");
      messages.Put(INVALID_MINUTE, "");
      messages.Put(INVALID_FRACTION, "");
  
      messages.Put(INVALID_PRECISION, "");
      // INVALID_HOUR is also registered twice with the same empty value, so the order of the two
      // puts does not change the result.
      messages.Put(INVALID_HOUR, "");
      messages.Put(INVALID_MILLISECONDS, "");
      messages.Put(INVALID_START_DATE, "");
      messages.Put(MONTH_TO_ADD_INT, "");
      messages.Put(HOUR_OUT_OF_RANGE, HOUR_OUT_OF_RANGE);
      messages.Put(MINUTE_OUT_OF_RANGE, MINUTE_OUT_OF_RANGE);
      messages.Put(SECOND_OUT_OF_RANGE, SECOND_OUT_OF_RANGE);
      messages.Put(PRECISION_OUT_OF_RANGE, PRECISION_OUT_OF_RANGE);
      messages.Put(INVALID_DATETIME_WITH_PARAMS, "");
      messages.Put(YEAR_UNSUPPORTED, "");
      messages.Put(QUARTER_UNSUPPORTED, "");
      messages.Put(MONTH_UNSUPPORTED, "");
      messages.Put(DAYOFYEAR_UNSUPPORTED, "");
      messages.Put(WEEK_UNSUPPORTED, "");
      messages.Put(WEEKDAY_UNSUPPORTED, "");
      messages.Put(MICROSECOND_UNSUPPORTED, "");
      messages.Put(NANOSECOND_UNSUPPORTED, "");
      messages.Put(INVALID_DATEPART_WITH_PARAMS, "");
      //DATEADD
      messages.Put(WRONG_INT_SPEC, WRONG_INT_SPEC);
      //DataType messages
      messages.Put(INVALID_DATATYPE_FOR_NEGATE, INVALID_DATATYPE_FOR_NEGATE);
    }
    /// <summary>
    /// Only the fallback language is looked up in the table, and any other language gets the
    /// message argument back unchanged. For the fallback language, a string found under the key
    /// replaces the argument, and a lookup that yields no string leaves it as passed. For example,
    /// GetLocalizedString(LocalizationContext.FallbackLanguage, INVALID_PARAM) returns the text of
    /// INVALID_PARAM, because that entry maps to itself.
    /// </summary>
    public String GetLocalizedString(String language, string message) {
      object msg = message;
      // The string == operator compares text, so any language string equal to FallbackLanguage,
      // letter case included, takes the lookup path.
      if (language == LocalizationContext.FallbackLanguage) {
        object messageObj = messages.Get2(message);
        if (messageObj as string!= null) {
          msg = (string) messageObj;
        }
      }
      return msg as string;
    }
    /// <summary>
    /// Looks up the localized message and formats parameters into it as necessary.
    /// </summary>
    /// <param name="msg">The message to look for.</param>
    /// <param name="args">A series of objects to format into the localized message.</param>
    /// <returns></returns>
    public static string LocalizedMessage(string msg, params Object[] args) {
      // Hands INSTANCE, msg and args to LocalizationContext and returns text, not an exception.
      // Callers such as FLOOR then pass that text on as the msg argument of Exception.
      return LocalizationContext.GetLocalizedMessage(INSTANCE, msg, args);
    }

    /// <summary>
    /// Returns an exception with the given message and code
    /// for a specific locale.
    /// </summary>
    /// <param name="code">The message to display to the user.</param>
    /// <returns>The exception to throw back to a user.</returns>
    public static MIRORELException Exception(String code, String msg, params Object[] args) {
      // Returns the exception instead of throwing it, so call sites write throw
      // FunctionExceptions.Exception(...). The functions here all pass "Function" as code. The msg
      // is either text from LocalizedMessage or, in FROM_UNIXTIME, the message of a caught
      // exception.
      return LocalizationContext.CreateException(INSTANCE, code, msg, args);
    }
  }
}
