/*
 * Holds the message texts used by the function classes and builds their exceptions. Each public
 * constant is an English message that also serves as a lookup key, and the constructor fills
 * m_strings with a replacement text for many of those keys. Get and Create pass the shared
 * instance K, with a name or caption and arguments, to SchemaResources.GetString and
 * SchemaResources.CreateException. GetLocalizedString consults m_strings only for
 * SchemaResources.DefaultResourceName and otherwise returns the English text it received. Callers
 * pair the two calls, as in Create("Function", Get(ParametersNotValidValue)).
 */
using System;
using System.Text;
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class FunctionResources: APIServerResources
    {
        #region Resource strings

        /// <summary>
        /// The resource string for exception.
        /// </summary>

        public const string ParametersAreRequiredNull = "The parameters can't be null.";
        /// <summary>
        /// Because each constant's text is also its key in m_strings, editing the English wording
        /// changes the key as well; the constructor refers to the constants, so both stay in step,
        /// but a lookup by a literal copy of the old text would no longer match.
        /// </summary>
        public const string NeedSeveralParameters = "You must set {0} to {1} parameters.";
        public const string ConvertDataTypeWarning = "It doesn't support to convert the '{0}' to '{1}'.";
        /// <summary>
        /// Raised by EXP, FLOOR, HEX and INDEXOF for a null or unsupported argument.
        /// </summary>
        public const string ParametersNotValidValue = "The parameter is not a valid value.";

        /// <summary>
        /// These fixed-count messages contain no {0} slot, unlike NeedSeveralParameters, which
        /// takes the lower and upper counts.
        /// </summary>
        public const string NeedOneParameter = "You must set one parameter.";
        public const string NeedTwoParameters = "Two parameters are required.";
        public const string NeedThreeParameters = "You must set three parameters.";
        public const string NeedFourParameters = "You must set four parameters.";
        public const string NeedFiveParameters = "You must set five parameters.";
        public const string NeedSevenParameters = "You must set seven parameters.";
        public const string NeedEightParameters = "Eight parameters are required.";
        public const string NeedAtLeastOneParameter = "At least one parameter is required.";
        public const string NeedAtLeastTwoParameters = "You must set at least two parameters.";
        public const string NeedMostThreeParameters = "You can set at most three parameters.";

        public const string NoNumberToConvert = "You must provide a number to convert.";
        public const string LengthShouldBePositiveInteger = "You must specify a positive number for the length.";
        public const string DecimalShouldBePositive = "You must provide a positive number for the decimal parameter.";
        public const string MustSetTwoParameters = "You must set two parameters.";
        public const string NeedIntegerValueToDenoteStart = "You must specify an integer for the start position.";
        public const string NeedIntegerValueToDenoteLength = "You must specify an integer for the length.";
        public const string CountShouldBePositive = "You must provide a positive number for the repeat count.";
        public const string CountValueIsNotPositive = "The count value requires a positive number.";
        public const string CharactersCountShouldNotBeNegativeInteger = "You must provide a positive number for the characters to count.";

        public const string EnterNonesParameter = "No parameters are accepted.";

        public const string YearNotValid = "Year is not a valid value.";
        public const string MonthNotValid = "Month is not a valid value.";
        public const string DayNotValid = "Day is not a valid value.";
        public const string DatePartShouldNotBeNull = "The date part cannot be null.";
        public const string DateTimeStringIsInvalid = "Invalid date-time string.";
        public const string TZoffsetNotSurpported = "TZoffset is not yet supported.";
        public const string DatePartStringInvalid = "Invalid date-part string.";
        public const string DateFirstParameterNotValid = "The datefirst parameter must be an integer from 1 to 7.";
        public const string HourNotValid = "Hour is not a valid value.";
        public const string MinutesNotValid = "Minutes is not a valid value.";
        public const string SecondsNotValid = "Seconds is not a valid value.";
        public const string FractionNotValid = "Fraction is not valid.";
        public const string PrecisionNotValid = "Precision parameter is not valid.";
        public const string MilliSecondsNotValid = "Milliseconds are not a valid value.";
        public const string StartDateNotValid = "The value for start_date is not a valid date.";
        public const string MonthToAddMustInteger = "The value for month_to_add must be an integer.";
        public const string HourDoesntFall = "Value of hour does not fall into the valid range.";
        public const string MinuteDoesntFall = "Value of minute does not fall into the valid range.";
        public const string SecondsDoesntFall = "Value of seconds does not fall into the valid range.";
        public const string PrecisionDoesntFall = "Value of precision does not fall into the valid range.";

        /// <summary>
        /// {0} receives the offending value, and the replacement text in m_strings keeps the same
        /// {0} slot, so both versions take one argument.
        /// </summary>
        public const string DateTimeValueIsInvalid = "The value is not a valid datetime. Provided [{0}].";

        public const string YearNotYetSurpported = "Year is not yet supported.";
        public const string QuarterNotYetSurpported = "Quarter is not yet supported.";
        public const string MonthNotYetSurpported = "Month is not yet supported.";
        public const string DayOfYearNotYetSurpported = "Dayofyear is not yet supported.";
        public const string WeekNotYetSurpported = "Week is not yet supported.";
        public const string WeedDayNotYetSurpported = "Weekday is not yet supported.";
        public const string MicrosecondNotYetSurpported = "Microsecond is not yet supported.";
        public const string NanosecondNotYetSurpported = "Nanosecond is not yet supported.";
        /// <summary>
        /// As with DateTimeValueIsInvalid, its replacement keeps the {0} slot for the date-part
        /// text.
        /// </summary>
        public const string InvalidDatePartString = "Invalid date part string [{0}],";
        public const string WrongIntervalSpecified = "Wrong interval specified.";

        /// <summary>
        /// {0} carries the operator text from EXPR.ConvertToNodeType or the caret marker built in
        /// EXPR.Evaluate, which is empty when no position is known.
        /// </summary>
        public const string InvalidExpressionSyntax = "Invalid expression syntax {0}.";
        public const string NonNumericParameter = "The value {0} is not a numeric.";
        public const string InvalidPathAction = "Invalid path :{0}, {1}.";
        public const string FunctionDetailError = "{0}  For xpath = {1}.";
        public const string ConvertStringToDateFail = "Convert String to Date fail.";
        public const string InvalidDataType = "Invalid dataTypes for Function NEGATE.";
        #endregion

        /// <summary>
        /// Maps each English message to the text that GetLocalizedString returns under the default
        /// resource name; it is filled only in the constructor.
        /// </summary>
        private NewlineDictionary<string, string> m_strings = null;

        /// <summary>
        /// Constructure the resource.
        /// </summary>
        protected FunctionResources()
        {
            // Coding messages
            m_strings = new NewlineDictionary<string, string>();
            // Entries that map a key to itself return the same English text, while the others
            // substitute a different text for it.
            m_strings.Add(ParametersNotValidValue, ParametersNotValidValue);
            m_strings.Add(ConvertStringToDateFail, ConvertStringToDateFail);
            m_strings.Add(FunctionDetailError, FunctionDetailError);
            m_strings.Add(InvalidPathAction, InvalidPathAction);
            m_strings.Add(InvalidExpressionSyntax, InvalidExpressionSyntax);
            m_strings.Add(NonNumericParameter, NonNumericParameter);
            m_strings.Add(ParametersAreRequiredNull, ParametersAreRequiredNull);
            // The stored value swaps "to" for "-", so the default-resource lookup returns the dash
            // form, while other resource names keep the "to" form.
            m_strings.Add(NeedSeveralParameters, "You must set {0} - {1} parameters.");
            m_strings.Add(ConvertDataTypeWarning, ConvertDataTypeWarning);
            // From here many keys map to non-English texts, which GetLocalizedString returns in
            // place of the English constant.
            m_strings.Add(NeedOneParameter, "1つのパラメータを設定する必要があります。");
            m_strings.Add(NeedTwoParameters, "");
            m_strings.Add(NeedThreeParameters, "3つのパラメータを設定する必要があります。");
            m_strings.Add(NeedFourParameters, "");
            m_strings.Add(NeedFiveParameters, "");
            m_strings.Add(NeedSevenParameters, "");
            m_strings.Add(NeedEightParameters, "");
            m_strings.Add(NeedAtLeastOneParameter, "");
            m_strings.Add(NeedAtLeastTwoParameters, "");
            m_strings.Add(MustSetTwoParameters, "");
            m_strings.Add(NeedMostThreeParameters, "");
            m_strings.Add(NoNumberToConvert, "");
            m_strings.Add(LengthShouldBePositiveInteger, "");
            m_strings.Add(DecimalShouldBePositive, "");
            m_strings.Add(NeedIntegerValueToDenoteStart, "開始位置の値に整数を指定する必要があります。");
            m_strings.Add(NeedIntegerValueToDenoteLength, "");
            m_strings.Add(CountShouldBePositive, "繰り返して集計するために正数を設定する必要があります。");
            m_strings.Add(CountValueIsNotPositive, "集計する値に正数を設定する必要があります。");
            m_strings.Add(CharactersCountShouldNotBeNegativeInteger, "");
            m_strings.Add(YearNotValid, "");
            m_strings.Add(MonthNotValid, "");
            m_strings.Add(DayNotValid, "");
            m_strings.Add(DatePartShouldNotBeNull, "datepartの値をnullにすることはできません。");
            m_strings.Add(DateTimeStringIsInvalid, "値は有効な日時文字列ではありません！");
            m_strings.Add(TZoffsetNotSurpported, "");
            m_strings.Add(LengthShouldBePositiveInteger, "");
            m_strings.Add(EnterNonesParameter, "引数はありません。");
            m_strings.Add(DatePartStringInvalid, "datepartの文字列が無効です！");
            m_strings.Add(DateFirstParameterNotValid, "");
            m_strings.Add(HourNotValid, "");
            m_strings.Add(SecondsNotValid, "");
            m_strings.Add(MinutesNotValid, "分の値が無効です。");
            m_strings.Add(FractionNotValid, "");
            m_strings.Add(PrecisionNotValid, "有効桁数の値が無効です。");
            m_strings.Add(HourNotValid, "");
            m_strings.Add(MilliSecondsNotValid, "");
            m_strings.Add(StartDateNotValid, "");
            m_strings.Add(MonthToAddMustInteger, "");
            // These range messages map to themselves, so they stay English under the default
            // resource name.
            m_strings.Add(HourDoesntFall, HourDoesntFall);
            m_strings.Add(MinuteDoesntFall, MinuteDoesntFall);
            m_strings.Add(SecondsDoesntFall, SecondsDoesntFall);
            m_strings.Add(PrecisionDoesntFall, PrecisionDoesntFall);
            m_strings.Add(DateTimeValueIsInvalid, "値は有効な日時文字列ではありません。[{0}]が提供されています。");
            m_strings.Add(YearNotYetSurpported, "");
            m_strings.Add(QuarterNotYetSurpported, "四半期はまだサポートされていません。");
            m_strings.Add(MonthNotYetSurpported, "月はまだサポートされていません。");
            m_strings.Add(DayOfYearNotYetSurpported, "");
            m_strings.Add(WeekNotYetSurpported, "週はまだサポートされていません。");
            m_strings.Add(WeedDayNotYetSurpported, "曜日はまだサポートされていません。");
            m_strings.Add(MicrosecondNotYetSurpported, "");
            m_strings.Add(NanosecondNotYetSurpported, "");
            m_strings.Add(InvalidDatePartString, "datepartの文字列が無効です。[{0}]。");
            m_strings.Add(WrongIntervalSpecified, WrongIntervalSpecified);
            m_strings.Add(InvalidDataType, InvalidDataType);
        }

        /// <summary>
        /// Obtains a localized string similar to specified string.
        /// </summary>
        /// <param name="resourceName">The resource string.</param>
        /// <param name="resourceValue">The translated resource.</param>
        /// <returns>A localized string similar to specified string.</returns>
        public string GetLocalizedString(string resourceName, string resourceValue)
        {
            // Starts from the caller's English text; the ICloneable and IConvertible locals only
            // ever hold strings, which are cast back on return.
            string result = resourceValue;
            // The default value is the English resource.
            // If it is the localized string version, check
            // the localized string version, if there is no
            // return, load the default one.
            ICloneable resource = result;
            // Only the default resource name consults m_strings, keyed by the English text itself.
            // Passing the ParametersNotValidValue text returns that same text because it maps to
            // itself, while any other resource name gets resourceValue back untouched.
            if (SchemaResources.DefaultResourceName.Equals(resourceName))
            {
                IConvertible str = m_strings.Get(resourceValue);
                // When the lookup yields null, the English text is kept.
                if (str != null)
                {
                    resource = (String)str;
                }
            }
            return (String)resource;
        }

        /// <summary>
        /// Obtains a localized string similar to specified string.
        /// </summary>
        /// <param name="resourceName">The resource string.</param>
        /// <param name="args">The arguments for the string.</param>
        /// <returns>A localized string similar to specified string.</returns>
        public static string Get(String resourceName, params object[] args)
        {
            // Hands K, the name and the arguments to SchemaResources.GetString and casts the
            // result to string; callers pass a message constant as resourceName.
            IConvertible result = SchemaResources.GetString(K, resourceName, args);
            return (String)result;
        }

        /// <summary>
        /// Build an exception for one function
        /// </summary>
        /// <param name="arg0">The title caption, such as "Function GetName"</param>
        /// <param name="arg1">The error resource string ID</param>
        /// <param name="args">The error string parameters</param>
        /// <returns>The  exception</returns>
        public static FastAPIException Create(string arg0, string arg1, params object[] args)
        {
            // Delegates to SchemaResources.CreateException with K; callers throw the result
            // directly, passing "Function" as the caption and text already produced by Get as
            // arg1.
            object result = SchemaResources.CreateException(K, arg0, arg1, args);
            return result as FastAPIException;
        }

        /// <summary>
        /// This is the shared instance that Get and Create pass along; its initializer runs once
        /// per type, which fills m_strings.
        /// </summary>
        public static FunctionResources K = new FunctionResources();
    }
}
