/*
 * Tracks which data types can still describe a column, narrowing the candidates as each text value
 * is appended and reporting the best one left. The constructor or OverrideType sets boolean
 * candidate flags, and Append can only clear them. Each non-empty value is scanned character by
 * character against the number, currency and boolean rules. Only when none of those candidates
 * remains is the value tried as a date, through a shared DateParser or DateTime.TryParse.
 * InferType then reads the flags in a fixed priority order, so the reported type can only move
 * down that order as values arrive. SetDateFormat picks the culture whose decimal and group
 * separators the scan compares against.
 */
using System;
using System.Globalization;

namespace EvdeFen.Internal.Data
{
    /// <summary>
    /// Represents a single column inferer i.e. something that will determine the format of the
    /// values in a column
    /// </summary>
    internal class DataInfererType
    {
        /// <summary>
        /// One parser instance is shared by every column inferer, which is why CheckDate takes a
        /// lock on it before parsing.
        /// </summary>
        private static DateParser _dateParser = new DateParser();

        /// <summary>
        /// Each _is flag marks a type the column's values still allow; Append clears them and never
        /// sets one back to true.
        /// </summary>
        private bool _isBool;
        private bool _isCurrency;
        private bool _isDate;
        private bool _isDateTime;
        private bool _isDouble;
        private bool _isInt;
        private bool _isLong;
        /// <summary>
        /// True until the first non-empty value is appended, so a column of only empty cells
        /// reports "unknown".
        /// </summary>
        private bool _isUnknown;
        /// <summary>
        /// Makes the grouped-number test in CheckDate run once, on the first value that parses as a
        /// date; it is only armed when date or datetime inference is enabled.
        /// </summary>
        private bool _checkGroupedNumber;
        private string _columnName;
        /// <summary>
        /// The group and decimal delimiters come from the current culture, and the character scan
        /// in Append compares against them.
        /// </summary>
        private char _groupDelimiter;
        private char _decimalDelimiter;
        private char _negativeSign;
        private char _positiveSign;
        private char[] _dateSeparators;
        /// <summary>
        /// Culture used for separators and for format-based date parsing; null or empty falls back
        /// to the invariant culture in CheckDate.
        /// </summary>
        private string _cultureName;
        /// <summary>
        /// When empty, CheckDate uses DateTime.TryParse; otherwise each entry is tried as a format
        /// with the DateParser.
        /// </summary>
        string[] _dateFormats = new string[] { };

        /// <summary>
        /// Constructor for column inferer that allows every type
        /// </summary>
        /// <param name="column"></param>
        public DataInfererType(string column) : this(column, true, true, true, true, true, true, true)
        {
        }

        /// <summary>
        /// Constructor for column inferer
        /// </summary>
        /// <param name="column"></param>
        public DataInfererType(string column, bool inferBool, bool inferCurrency, bool inferDate, bool inferDateTime, bool inferDouble, bool inferInt, bool inferLong)
        {
            // Every enabled type starts as a candidate, and the column stays unknown until a
            // non-empty value arrives.
            _isUnknown = true;
            _checkGroupedNumber = false;
            _negativeSign = '-';
            _positiveSign = '+';
            _dateSeparators = new char[] { '/', '-', ':', ' ' };
            _cultureName = CultureInfo.InvariantCulture.Name;
            _columnName = column;
            _isBool = inferBool;
            _isCurrency = inferCurrency;
            _isDate = inferDate;
            _isDateTime = inferDateTime;
            _isDouble = inferDouble;
            _isInt = inferInt;
            _isLong = inferLong;
            if (_isDate || _isDateTime)
            {
                _checkGroupedNumber = true;
            }
            // Convert.ToChar on a string needs exactly one character, so a culture whose separator
            // is longer throws here and in SetDateFormat.
            _decimalDelimiter = Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator);
            _groupDelimiter = Convert.ToChar(CultureInfo.InvariantCulture.NumberFormat.NumberGroupSeparator);
        }

        /// <summary>
        /// Sets the culture whose separators are used for numbers and whose rules are used for dates
        /// </summary>
        /// <param name="format"></param>
        public void SetDateFormat(string format)
        {
            // Despite its name the argument is a culture name, which CultureInfo.GetCultureInfo
            // must recognise or it throws.
            if (string.IsNullOrEmpty(format))
            {
                _cultureName = CultureInfo.InvariantCulture.Name;
            }
            else
            {
                _cultureName = format;
            }

            // Only later Append calls use the new separators; values already appended keep the
            // verdict they got.
            _decimalDelimiter = Convert.ToChar(CultureInfo.GetCultureInfo(_cultureName).NumberFormat.NumberDecimalSeparator);
            _groupDelimiter = Convert.ToChar(CultureInfo.GetCultureInfo(_cultureName).NumberFormat.NumberGroupSeparator);
        }

        /// <summary>
        /// The formats are stored by reference and are only used by CheckDate.
        /// </summary>
        public void SetInferenceFormats(string[] formats)
        {
            _dateFormats = formats;
        }

        /// <summary>
        /// Sets the culture and then appends the string
        /// </summary>
        public string Append(string addition, string culture)
        {
            // The culture persists after this call and applies to every later Append as well.
            SetDateFormat(culture);
            return Append(addition);
        }

        /// <summary>
        /// Infers the type of the string to be added, then sees if the type is compatible with the current
        /// inferred type of the column. If the new string can not fit in the existing inferered type it will
        /// modify the type and return it.
        /// </summary>
        /// <param name="addition"></param>
        /// <returns></returns>
        public string Append(string addition)
        {
            int intValue = 0;
            long longValue = 0;
            double doubleValue = 0;

            // A null or empty value changes no state and just returns the current inference, so
            // blank cells never spoil a column's type.
            if (!String.IsNullOrEmpty(addition))
            {
                _isUnknown = false;
                bool foundCurrencySymbol = false;
                bool foundDecimal = false;
                bool foundDigit = false;
                bool foundExponent = false;
                bool foundExponentDigit = false;
                bool foundExponentSign = false;
                // The character scan is skipped when only date or datetime candidates remain,
                // since it can only clear number, currency and boolean flags.
                if (_isInt || _isLong || _isDouble || _isBool || _isCurrency)
                {
                    for (int i1 = 0; i1 < addition.Length; i1++)
                    {
                        char c = addition[i1];
                        // Letters are checked against the boolean rules first, then the exponent
                        // rule; any other character goes to the numeric branch.
                        if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
                        {
                            if (_isBool)
                            {
                                if (c == 't' || c == 'T' || c == 'f' || c == 'F')
                                {
                                    // A single t, T, f or F keeps the boolean candidate, while a
                                    // longer value must equal "true" or "false" ignoring case; any
                                    // other letter clears it.
                                    if (addition.Length > 1)
                                    {
                                        if (!(addition.Equals("true", StringComparison.OrdinalIgnoreCase) || addition.Equals("false", StringComparison.OrdinalIgnoreCase)))
                                        {
                                            _isBool = false;
                                        }
                                    }
                                }
                                else
                                {
                                    _isBool = false;
                                }
                            }

                            // A first E or e after a digit starts an exponent, so "1e5" stays a
                            // double but loses integer and long. Setting foundDecimal makes a
                            // later decimal delimiter, as in "1e5.2", rule out double.
                            if (foundDigit && (c == 'E' || c == 'e') && !foundExponent)
                            {
                                foundExponent = true;
                                foundDecimal = true;
                                _isInt = false;
                                _isLong = false;
                            }
                            else
                            {
                                // Any other letter rules out every numeric type and ends the scan,
                                // so later letters are not checked; "true" keeps boolean this way
                                // because its first letter passes the boolean test before the
                                // break.
                                _isInt = false;
                                _isLong = false;
                                _isDouble = false;
                                _isCurrency = false;
                                break;
                            }
                        }
                        else
                        {
                            // A digit, sign or symbol anywhere rules out boolean.
                            _isBool = false;

                            if (_isCurrency || _isInt || _isLong || _isDouble)
                            {
                                if ((c >= '0') && (c <= '9'))
                                {
                                    // The first digit of the mantissa, or the first digit after an exponent
                                    if (!foundDigit && !foundExponent)
                                    {
                                        foundDigit = true;
                                    }
                                    else if (foundExponent && !foundExponentDigit)
                                    {
                                        foundExponentDigit = true;
                                    }
                                }
                                else if (c == _decimalDelimiter)
                                {
                                    _isInt = false;
                                    _isLong = false;
                                    if (foundDecimal)
                                    {
                                        _isCurrency = false;
                                        _isDouble = false;
                                    }
                                    else
                                    {
                                        foundDecimal = true;
                                    }
                                }
                                else if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.CurrencySymbol)
                                {
                                    _isInt = false;
                                    _isLong = false;
                                    _isDouble = false;
                                    if (foundCurrencySymbol)
                                    {
                                        _isCurrency = false;
                                    }
                                    else
                                    {
                                        foundCurrencySymbol = true;
                                    }
                                }
                                else if ((c == _negativeSign || c == _positiveSign) && foundExponent && !foundExponentSign && !foundExponentDigit)
                                {
                                    foundExponentSign = true;
                                }
                                else if (!(c == _negativeSign && i1 <= 0))
                                {
                                    _isInt = false;
                                    _isLong = false;
                                    if (c != _groupDelimiter)
                                    {
                                        _isDouble = false;
                                        _isCurrency = false;
                                    }
                                }

                                // From the thirteenth character on, the value is too long to be an
                                // int.
                                if (i1 > 11)
                                {
                                    _isInt = false;
                                }
                            }
                        }
                    }
                }
                // An exponent without digits after it is not a number
                if ((_isInt || _isLong || _isDouble || _isCurrency) && foundDigit && foundExponent)
                {
                    if (!foundExponentDigit)
                    {
                        _isInt = false;
                        _isLong = false;
                        _isDouble = false;
                        _isCurrency = false;
                    }
                }
                // A value without any digit is not a number
                if ((_isInt || _isLong || _isDouble || _isCurrency) && !foundDigit)
                {
                    _isInt = false;
                    _isLong = false;
                    _isDouble = false;
                    _isCurrency = false;
                }
                // Checking the numerical categories
                if (_isInt)
                {
                    // An int has at most 10 digits, 11 with a leading minus. A value of exactly
                    // that length is parsed to catch overflow: "2147483648" fails and drops to
                    // long. Longer values are rejected and shorter ones always fit.
                    int tLength = (addition[0] == _negativeSign) ? 11 : 10;
                    if (addition.Length == tLength)
                    {
                        _isInt = int.TryParse(addition, out intValue);
                    }
                    else
                    {
                        if (addition.Length > tLength)
                        {
                            _isInt = false;
                        }
                    }
                }
                if (!_isInt)
                {
                    if (_isLong)
                    {
                        // The same length rule for long, with 19 digits and 20 with a minus;
                        // exactly that length is parsed to check overflow.
                        int tLength = (addition[0] == _negativeSign) ? 20 : 19;
                        if (addition.Length == tLength)
                        {
                            _isLong = long.TryParse(addition, out longValue);
                        }
                        else
                        {
                            if (addition.Length > tLength)
                            {
                                _isLong = false;
                            }
                        }
                    }
                    if (!_isLong)
                    {
                        if (_isDouble)
                        {
                            // Only very long values are actually parsed as double; shorter ones
                            // rest on the character scan. This parse uses the thread's current
                            // culture, not _cultureName.
                            int tLength = (addition[0] == _negativeSign) ? 309 : 308;
                            if (addition.Length >= tLength)
                            {
                                _isDouble = double.TryParse(addition, out doubleValue);
                            }
                        }
                        else if (_isBool || _isCurrency)
                        {
                            _isDate = false;
                            _isDateTime = false;
                        }
                        else if (_isDate || _isDateTime)
                        {
                            CheckDate(addition, _dateFormats);
                        }
                    }
                }
            }
            return InferType();
        }

        /// <summary>
        /// Checks to see if a given string corresponds to a date that was specified from
        /// the configuration with a set of date formats, or if none is specified,
        /// checks to see if it makes a valid date.
        /// </summary>
        /// <param name="addition"></param>
        /// <param name="dateFormats"></param>
        private void CheckDate(string addition, string[] dateFormats)
        {
            // The lock serialises use of the shared static parser across all inferers.
            lock (_dateParser)
            {
                // Formats are tried in order, and the first one that parses without throwing
                // decides the result. If none parses, control falls through to the end and both
                // date flags are cleared.
                if (dateFormats.Length > 0)
                {
                    foreach (var vari in dateFormats)
                    {
                        try
                        {
                            // The culture is resolved for each format; an unknown culture name
                            // throws here and is treated like a failed parse.
                            CultureInfo culture = !String.IsNullOrEmpty(_cultureName) ? CultureInfo.GetCultureInfo(_cultureName) : CultureInfo.InvariantCulture;
                            DateParser parsed = _dateParser.ParseAsDateTime(addition, vari, false, true, true, culture, true);
                            // A value whose text before the first comma is numeric, such as "1,5",
                            // is taken as a grouped number rather than a date. The test runs on
                            // the first successful parse only.
                            if (_checkGroupedNumber)
                            {
                                // A number with a group separator is not a date
                                if (addition.IndexOf(',') > 0 && StringUtil.IsNumeric(addition.Substring(0, addition.IndexOf(','))))
                                {
                                    _isDate = false;
                                    _isDateTime = false;
                                }
                                _checkGroupedNumber = false;
                            }
                            // A nonzero time of day rules out a plain date but keeps datetime, so
                            // "2020-01-05 10:30" leads to "datetime".
                            if (!(parsed.GetHour() == 0 && parsed.GetMinute() == 0 && parsed.GetSecond() == 0))
                            {
                                _isDate = false;
                            }
                            return;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    // Without configured formats, DateTime.TryParse uses the current culture.
                    DateTime t;
                    if (DateTime.TryParse(addition, out t))
                    {
                        if (!(t.Hour == 0 && t.Minute == 0 && t.Second == 0))
                        {
                            _isDate = false;
                        }
                        if (_checkGroupedNumber)
                        {
                            // A number with a group separator is not a date
                            if (addition.IndexOf(',') > 0 && StringUtil.IsNumeric(addition.Substring(0, addition.IndexOf(','))))
                            {
                                _isDate = false;
                                _isDateTime = false;
                            }
                            _checkGroupedNumber = false;
                        }
                        return;
                    }
                }
            }
            // Reached only when no format or TryParse accepted the value, so the column can no
            // longer be a date or datetime.
            _isDate = false;
            _isDateTime = false;
        }

        /// <summary>
        /// Outputs the infered type as defined by the DataMapper
        /// </summary>
        /// <returns></returns>
        public string InferType()
        {
            // The first flag still set wins, in the order unknown, integer, long, double,
            // currency, boolean, date, datetime. If none is set the column is a string. For
            // example, "1" then "1.5" moves the column from integer to double.
            if (_isUnknown)
            {
                return DataInferer._unknown;
            }
            if (_isInt)
            {
                return DataInferer._integer;
            }
            if (_isLong)
            {
                return DataInferer._long;
            }
            if (_isDouble)
            {
                return DataInferer._double;
            }
            if (_isCurrency)
            {
                return DataInferer._currency;
            }
            if (_isBool)
            {
                return DataInferer._boolean;
            }
            if (_isDate)
            {
                return DataInferer._date;
            }
            if (_isDateTime)
            {
                return DataInferer._datetime;
            }
            return DataInferer._string;
        }

        /// <summary>
        /// Manual override for a columns type
        /// </summary>
        /// <param name="t"></param>
        public void OverrideType(string t)
        {
            // Every flag is cleared first, so exactly one candidate at most remains. Later Append
            // calls can still narrow it, for example to string.
            _isUnknown = false;
            _isCurrency = false;
            _isInt = false;
            _isLong = false;
            _isDouble = false;
            _isDate = false;
            _isDateTime = false;
            _isBool = false;

            // ToLower makes the match case-insensitive, and a null name throws here.
            string type = t.ToLower();
            if (type.Equals(DataInferer._string))
            {
                return;
            }
            else if (type.Equals(DataInferer._integer))
            {
                _isInt = true;
            }
            else if (type.Equals(DataInferer._long))
            {
                _isLong = true;
            }
            else if (type.Equals(DataInferer._double))
            {
                _isDouble = true;
            }
            else if (type.Equals(DataInferer._date))
            {
                _isDate = true;
            }
            else if (type.Equals(DataInferer._datetime))
            {
                _isDateTime = true;
            }
            else if (type.Equals(DataInferer._boolean))
            {
                _isBool = true;
            }
            else if ((type.Equals("currency")))
            {
                _isCurrency = true;
            }
            else
            {
                // An unrecognised name makes the column unknown again; the next non-empty Append
                // then leaves no flag set, giving string.
                _isUnknown = true;
            }
        }

        /// <summary>
        /// Returns true if the character is one of the given characters
        /// </summary>
        public bool ContainsChar(char c, char[] chars)
        {
            // Linear scan that returns on the first match, or false for an empty array.
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] == c)
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Equality considers only the column name and ignores the flags and culture; the
            // argument is cast directly to DataInfererType.
            return ((DataInfererType)obj).GetColumnName() == _columnName;
        }

        public string GetColumnName()
        {
            return _columnName;
        }
    }
}
