/*
 * Holds the English message texts used by the formatters as public constants and pairs each one
 * with a Japanese translation or an empty string in a table built by the constructor. The static
 * Instance field creates one object when the class is initialised. GetMessage and CreateException
 * hand that instance, a message key and any format arguments to LocalizationContext. The constant
 * texts are themselves the table keys, so a caller passing a literal instead of a constant reaches
 * a table entry only when the literal matches character for character.
 */
using System;

using MelmeTro;

namespace Asn1Codec {
  /// <summary>
  /// Derives from ResourceBase. The constructor is protected internal, so code outside the assembly
  /// that does not subclass it goes through the static Instance.
  /// </summary>
  public class MessageFactory : ResourceBase {
    /// <summary>
    /// Texts with {0} are composite-format strings with a placeholder for one argument, which
    /// callers supply through the args parameter. The other constants take no arguments.
    /// </summary>
    public const string IntegerRequiredMessage = "You must provide an integer. Provided [{0}].";
		public const string OneParameterMessage = "You must set one parameter.";
    public const string TwoParametersRequired = "Two parameters are required.";
    public const string ThreeParametersMessage = "You must set three parameters.";
    public const string FiveParametersMessage = "You must set five parameters.";
    public const string SevenParametersMessage = "You must set seven parameters.";
    public const string EightParametersRequired = "Eight parameters are required.";
    public const string PositiveNumberMessage = "This argument requires a positive number. Provided: [{0}].";
		public const string AtLeastOneParameter = "At least one parameter is required.";
		public const string AtLeastTwoParameters = "You must set at least two parameters.";
		public const string AtMostThreeParameters = "You can set at most three parameters.";
		public const string SetTwoParameters = "You must set two parameters.";
		public const string InvalidDateTimeMessage = "The value is not a valid datetime. Provided [{0}].";
		public const string InvalidDatePartMessage = "Invalid date part string [{0}].";
		public const string InvalidYearMessage = "Year is not a valid value.";
		public const string InvalidMonthMessage = "Month is not a valid value.";
		public const string InvalidDayMessage = "Day is not a valid value.";
    public const string InvalidDateTimeString = "Invalid date-time string.";
    public const string InvalidDatePartString = "Invalid date-part string.";
		public const string InvalidPrecisionMessage = "Precision parameter is not valid.";
		public const string InvalidFractionMessage = "Fraction is not valid.";
		public const string InvalidSecondsMessage = "Seconds is not a valid value.";
		public const string InvalidMinutesMessage = "Minutes is not a valid value.";
		public const string InvalidHourMessage = "Hour is not a valid value.";
		public const string InvalidMillisecondsMessage = "Milliseconds are not a valid value.";
		public const string InvalidStartDateMessage = "The value for start_date is not a valid date.";
		public const string YearUnsupportedMessage = "Year is not yet supported.";
		public const string QuarterUnsupportedMessage = "Quarter is not yet supported.";
		public const string MonthUnsupportedMessage = "Month is not yet supported.";
		public const string DayOfYearUnsupportedMessage = "Dayofyear is not yet supported.";
		public const string WeekUnsupportedMessage = "Week is not yet supported.";
		public const string WeekdayUnsupportedMessage = "Weekday is not yet supported.";
		public const string MicrosecondUnsupportedMessage = "Microsecond is not yet supported.";
		public const string NanosecondUnsupportedMessage = "Nanosecond is not yet supported.";
		public const string TimeZoneOffsetUnsupportedMessage = "TZoffset is not yet supported.";
		public const string NullDatePartMessage = "The date part cannot be null.";
		public const string DateFirstRangeMessage = "The datefirst parameter must be an integer from 1 to 7.";
		public const string InvalidMonthToAddMessage = "The value for month_to_add must be an integer.";
		public const string PositiveCountMessage = "The count value requires a positive number.";
		public const string CastToFloatFailedMessage = "Unable to cast [{0}] to a float.";
		public const string CastToIntegerFailedMessage = "Unable to cast [{0}] to an integer.";
		public const string CastToNumberFailedMessage = "Unable to cast [{0}] to number.";
		public const string NoParametersMessage = "No parameters are accepted.";
    public const string PositiveRepeatCountMessage = "You must provide a positive number for the repeat count.";
    public const string PositiveCharacterCountMessage = "You must provide a positive number for the characters to count.";
    public const string PositiveDecimalMessage = "You must provide a positive number for the decimal parameter.";
    public const string PositiveLengthMessage = "You must specify a positive number for the length.";
    public const string ConvertNumberRequiredMessage = "You must provide a number to convert.";
    public const string IntegerStartPositionMessage = "You must specify an integer for the start position.";
    public const string IntegerLengthMessage = "You must specify an integer for the length.";

    /// <summary>
    /// Translation table filled once by the constructor. Each key is an English constant text and
    /// each value is its translated text, or an empty string where no translated text is stored.
    /// </summary>
    ByteBuilder.Tables messages;

    /// <summary>
    /// Runs once for the shared Instance. Every Put pairs an English constant with its translation.
    /// </summary>
    protected internal MessageFactory() : base() { 
      messages = new ByteBuilder.Tables();
      // The table must exist before the first Put, so it is assigned as soon as the Tables wrapper
      // is created.
      messages.Table = new TypedHashtable<string, string>(); 
      messages.Table.Put(OneParameterMessage, ""); 
      messages.Table.Put(IntegerRequiredMessage, ""); 
      // Translations keep the {0} placeholder so the same argument list fits both the English and
      // the Japanese text.
      messages.Table.Put(InvalidDateTimeMessage, "値は有効な日時文字列ではありません。[{0}]が提供されています。"); 
      messages.Table.Put(InvalidDatePartMessage, ""); 
      messages.Table.Put(AtLeastOneParameter, ""); 
      messages.Table.Put(ThreeParametersMessage, ""); 
      messages.Table.Put(InvalidDateTimeMessage, "値は有効な日時ではありません。[{0}]が提供されています。"); 
      messages.Table.Put(YearUnsupportedMessage, ""); 
      messages.Table.Put(QuarterUnsupportedMessage, ""); 
      messages.Table.Put(MonthUnsupportedMessage, ""); 
      messages.Table.Put(DayOfYearUnsupportedMessage, ""); 
      messages.Table.Put(WeekUnsupportedMessage, ""); 
      messages.Table.Put(WeekdayUnsupportedMessage, ""); 
      messages.Table.Put(MicrosecondUnsupportedMessage, ""); 
      messages.Table.Put(NanosecondUnsupportedMessage, ""); 
      messages.Table.Put(InvalidYearMessage, ""); 
      messages.Table.Put(InvalidMonthMessage, ""); 
      messages.Table.Put(InvalidDayMessage, "日付の値が無効です。");
      messages.Table.Put(TimeZoneOffsetUnsupportedMessage, ""); 
      messages.Table.Put(NullDatePartMessage, ""); 
      messages.Table.Put(TwoParametersRequired, ""); 
      messages.Table.Put(InvalidDateTimeString, "値は有効な日時文字列ではありません！"); 
      messages.Table.Put(InvalidDatePartString, ""); 
      messages.Table.Put(AtLeastTwoParameters, "少なくとも2つのパラメータを設定する必要があります。"); 
      messages.Table.Put(AtMostThreeParameters, "最大で3つのパラメータを設定することができます。"); 
      messages.Table.Put(DateFirstRangeMessage, ""); 
      messages.Table.Put(InvalidPrecisionMessage, "有効桁数の値が無効です。"); 
      messages.Table.Put(InvalidFractionMessage, ""); 
      messages.Table.Put(InvalidSecondsMessage, "秒の値が無効です。");
      messages.Table.Put(InvalidMinutesMessage, ""); 
      messages.Table.Put(InvalidHourMessage, ""); 
      messages.Table.Put(EightParametersRequired, ""); 
      messages.Table.Put(InvalidMillisecondsMessage, ""); 
      messages.Table.Put(SevenParametersMessage, "7つのパラメータを設定する必要があります。"); 
      messages.Table.Put(InvalidMonthToAddMessage, ""); 
      messages.Table.Put("tart_date is not a valid date.", "tart_dateは有効な日付ではありません。"); 
      messages.Table.Put(InvalidStartDateMessage, ""); 
      messages.Table.Put(SetTwoParameters, "最大で2つのパラメータを設定することができます。"); 
      messages.Table.Put(PositiveCountMessage, ""); 
      messages.Table.Put(CastToFloatFailedMessage, ""); 
      messages.Table.Put(CastToIntegerFailedMessage, ""); 
      messages.Table.Put(CastToNumberFailedMessage, ""); 
      messages.Table.Put(PositiveNumberMessage, "この引数に正数を設定する必要があります。[{0}]が提供されています。"); 
      messages.Table.Put(PositiveRepeatCountMessage, ""); 
      messages.Table.Put(PositiveCharacterCountMessage, ""); 
      messages.Table.Put(FiveParametersMessage, ""); 
      messages.Table.Put(PositiveDecimalMessage, ""); 
      messages.Table.Put(PositiveLengthMessage, ""); 
      messages.Table.Put(ConvertNumberRequiredMessage, ""); 
      messages.Table.Put(IntegerStartPositionMessage, ""); 
      messages.Table.Put(IntegerLengthMessage, ""); 
      messages.Table.Put(PositiveLengthMessage, ""); 
      messages.Table.Put(NoParametersMessage, ""); 
      messages.Table.Put(AtLeastTwoParameters, "2つのパラメータを設定することができます。"); 
      messages.Table.Put(TwoParametersRequired, ""); 
		}

	  /// <summary>
	  /// Looks up the table only when language equals LocalizationContext.FallbackLanguage and the
	  /// table returns a non-null value for keyMessage. In every other case the key text itself is
	  /// returned, so another language or an unknown key yields the English message.
	  /// </summary>
	  public string GetLocalizedString(string language, string keyMessage) {
	    // Starting from the key means every path that skips the lookup still returns readable
	    // text.
	    IComparable result = keyMessage;
	    if (language == LocalizationContext.FallbackLanguage) {
		  object localized = messages.Table.Get2(keyMessage);
          if (localized != null) {
            result = (string)localized;
		  }
		}
	    // result always holds a string or null here, so the as-cast returns it unchanged.
	    return result as string;
	  }

      /// <summary>
      /// Both helpers route through the shared Instance, so formatters never build their own
      /// MessageFactory. args are passed on for placeholders such as {0}.
      /// </summary>
      public static string GetMessage(string key, params object[] args) { return LocalizationContext.GetLocalizedMessage(Instance, key, args); }
      /// <summary>
      /// The exception is returned, not thrown. Formatters write throw
      /// MessageFactory.CreateException(...), and that throw is what stops execution.
      /// </summary>
      public static MIRORELException CreateException(string function, string message, params object[] args) { return LocalizationContext.CreateException(Instance, function, message, args); }

      /// <summary>
      /// The static initializer runs before the class's static members are first used, so the
      /// constructor's table is filled before GetMessage or CreateException read Instance.
      /// </summary>
      public static MessageFactory Instance = new MessageFactory(); 

	}
}
