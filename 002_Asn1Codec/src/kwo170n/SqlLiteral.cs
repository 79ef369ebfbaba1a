using System;
using System.Globalization;

namespace kwo170n
{
    /// <summary>
    /// Defines a constant.
    /// </summary>
    public sealed class SqlLiteral : ICopyable
    {
        #region Constants

        private const int CHAR = 1;
        private const int VARCHAR = 3;
        private const int NCHAR = 5;
        private const int NVARCHAR = 6;
        private const int VARCHAR2 = 7;
        private const int ROWID = 8;
        private const int LONGVARCHAR = 2;
        private const int NLONGVARCHAR = 10;
        private const int LONG_VARCHAR2 = 11;
        private const int LONGVARCHAR2 = 12;
        private const int SHORTTEXT = 15;
        private const int MEDIUMTEXT = 16;
        private const int LONGTEXT = 17;

        /// <summary>
        /// String representation of the <b>DateTime</b> with timezone value.
        /// </summary>
        public const string dqd = "yyyy-MM-dd'T'HH:mm:ss.fffzzz";

        #endregion Constants

        public static SqlLiteral L()
        {
            return _nullConstant;
        }

        // The constant type.
        private SqlLiteralKind _type;

        // const value
        private Object _value;

        // The culture of the original value.
        private CultureInfo _culture;

        private Asn1Codec.DateValue _dateTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlLiteral"/> class.
        /// </summary>
        /// <param name="type">
        ///   Const type.
        /// </param>
        /// <param name="constValue">
        /// A value of this expression.
        /// </param>
        public SqlLiteral(SqlLiteralKind type, String constValue) : this(type, constValue, nMw.f('ɦ', 635))
        {
        }

        /// <summary>
        /// The format of the date and time value.
        /// </summary>
        private string _format = null;

        /// <summary>
        /// Represents an syntactic type of expression.
        /// </summary>
        private JsonWriterState.q _syntacticType = new JsonWriterState.q();

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlLiteral"/> class.
        /// </summary>
        /// <param name="type">
        ///   Constant type.
        /// </param>
        /// <param name="constValue">
        /// A value of this expression.
        /// </param>
        /// <param name="originalCulture">
        /// A culture of the original value.
        /// </param>
        public SqlLiteral(SqlLiteralKind type, string constValue, CultureInfo originalCulture)
        {
            _type = type;

            // For this type the string is parsed first to choose the syntactic type: an int range
            // value, a long value, or anything else, including a parse failure, which gets code 8.
            if (type == SqlLiteralKind.s)
            {
                try
                {
                    Object value = ParseInteger(constValue, originalCulture);

                    // Pick the syntactic type from the parsed value.
                    if (value is int)
                    {
                        _syntacticType.A = LONG_VARCHAR2;
                    }
                    else if (value is long)
                    {
                        _syntacticType.A = LONGVARCHAR2;
                    }
                    else
                    {
                        // Code 8 matches ROWID; ParseInteger only returns int or long, so this
                        // branch is reached only through the catch.
                        _syntacticType.A = 8;
                    }
                }
                catch (Exception)
                {
                    _syntacticType.A = 8;
                }
            }
            else if (type == SqlLiteralKind.F)
            {
                _syntacticType.A = 3;
            }
            else
            {
                _syntacticType.A = MEDIUMTEXT;
            }

            // The value is always kept as the original text; parsing only decides the syntactic
            // type.
            _value = constValue;
            _culture = originalCulture;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlLiteral"/> class.
        /// </summary>
        /// <param name="typeCode">
        /// A type of expression.
        /// </param>
        /// <param name="value">The value of expression.</param>
        /// <param name="format">The format of the date and time value.</param>
        public SqlLiteral(int typeCode, object value, String format) {
            _syntacticType.A = typeCode;
            // The constant type comes from the type code, unless the value is null or DBNull,
            // which always gives the null type.
            _type = DetectType(typeCode, value);
            _value = value;
            if (format != null)
            {
                _format = format;
            }
            else
            {
                // Without an explicit format the timezone-aware ISO-like pattern in dqd is used,
                // so date values built this way always carry a format.
                _format = dqd;
            }

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SqlLiteral"/> class.
        /// </summary>
        private SqlLiteral()
        {
        }

        /// <summary>
        /// Gets the value of a syntactic type of expression.
        /// </summary>
        public int Q()
        {
            return _syntacticType.A;
        }

        /// <summary>
        /// Gets the constant type.
        /// </summary>
        /// <value>Value of the type of SqlLiteralKind.</value>
        public SqlLiteralKind J()
        {
            return _type;
        }

        /// <summary>
        /// Gets the original culture of the constant value.
        /// </summary>
        /// <value>Original culture info.</value>
        public CultureInfo i()
        {
            return _culture;
        }
        public Object v()
        {
            return _value;
        }
        public string T(string format) => this.i(format, _culture);

        public string i(string format, CultureInfo cultureInfo)
        {
            if (_value != null)
            {
                // A date value with a format is rendered through that format; floating and decimal
                // values use the given culture, so a decimal separator keeps the original culture.
                if (_format != null && _value is Asn1Codec.DateValue)
                {
                    return ((Asn1Codec.DateValue)_value).FormatPattern(_format);
                }
                else if(cultureInfo != null && ( _value is float || _value is double || _value is decimal))
                {
                    return ((IFormattable)_value).ToString(null, nZS.c<CultureInfo>(cultureInfo, 995, 930) as IFormatProvider);
                }

                return nXk.Y<object>(_value, 964, 'Ή');
            }

            return format;
        }

        public string Q(string format, bool isDateOnly)
        {
            if (_value != null)
            {
                if (_value is Asn1Codec.DateValue)
                {
                    return FormatDate((Asn1Codec.DateValue)_value, _format, isDateOnly);
                }
                else if (_value is string)
                {
                    if (_format != null)
                    {
                        // A string value is parsed as a date before formatting only when a format
                        // is set; otherwise it is returned as is.
                        return FormatDate(new Asn1Codec.DateValue((string)_value), _format, isDateOnly);
                    }

                    return (string)_value;
                }
            }

            return format;
        }

        /// <summary>
        /// The date in the given format; with isDateOnly, its date alone (time of day zero).
        /// </summary>
        private static string FormatDate(Asn1Codec.DateValue date, string format, bool isDateOnly)
        {
            return (isDateOnly ? date.GetDate().Date : date.GetDate()).ToString(format);
        }

        internal Asn1Codec.DateValue N(Asn1Codec.DateValue format)
        {
            // The parsed date is cached after the first success; an empty text returns the
            // fallback each call and caches nothing.
            if (_dateTime == null)
            {
                object text = this.T(null);
                if (!StringTools.jd((string)text))
                {
                    _dateTime = new Asn1Codec.DateValue((string)text);
                }
                else
                {
                    return format;
                }
            }

            return _dateTime;
        }

        public int H(int format) =>StringTools.lE(this.T(null), format, _culture);

        public double B(double format) => StringTools.J(this.T(null), format, _culture);
        public float O(float format) => StringTools.Z(this.T(null), format, _culture);

		public object E(object format)
        {
			string obj = this.T(null);
            if (obj == null)
            {
                return format;
            }

            // The syntactic type set at construction picks the numeric result: an int for int
            // range values, a long for larger ones, otherwise a double.
            if (_syntacticType.A == LONG_VARCHAR2)
            {
                return StringTools.lE(obj, 0, _culture);
            }

            if (_syntacticType.A == LONGVARCHAR2)
            {
               	return StringTools.lw(obj, 0L, _culture);
            }

            return StringTools.J(obj, 0d, _culture);
        }

        public bool S(bool format) => StringTools.FV(this.T(null), format);

        /// <summary>
        /// Converts value to correct type.
        /// </summary>
        /// <param name="typeCode">
        /// Type code of value.
        /// </param>
        /// <param name="value">
        /// Value to detect.
        /// </param>
        /// <returns>
        /// Returns constant type.
        /// </returns>
        private static SqlLiteralKind DetectType(Int32 typeCode, object value)
        {
            if (value == null)
            {
                return SqlLiteralKind.y;
            }

            // DBNull is treated like null, so both map to the null constant type.
            if (EwT.t<object, object>(DBNull.Value, value, 556, 529))
            {
                return SqlLiteralKind.y;
            }

            switch (typeCode)
            {
                case MEDIUMTEXT:
                    return SqlLiteralKind.k;
                case VARCHAR:
                    return SqlLiteralKind.F;
                case LONGVARCHAR:
                case VARCHAR2:
                case ROWID:
                case NLONGVARCHAR:
                case LONG_VARCHAR2:
                case LONGVARCHAR2:
                case SHORTTEXT:
                    return SqlLiteralKind.s;
                case NCHAR:
                case NVARCHAR:
                case LONGTEXT:
                    return SqlLiteralKind.P;
                case CHAR:
                    return SqlLiteralKind.n;
                default:
                    return SqlLiteralKind.x;
            }
        }

        /// <summary>
        /// Converts a string value to its strong type equivalent.
        /// </summary>
        /// <param name="s">
        /// String value.
        /// </param>
        /// <param name="culture">
        /// Culture value.
        /// </param>
        /// <returns>
        /// Returns a converted value.
        /// </returns>
        private static Object ParseInteger(string s, CultureInfo culture)
        {
            object formatProvider = nZS.c<CultureInfo>(nMw.f('I', 84), 925, 988);
            if (culture != null)
            {
                formatProvider = nZS.c<CultureInfo>(culture, 772, 837);
            }

            long number = Fpu.t<string, IFormatProvider>(s, formatProvider as IFormatProvider, 'ē', 329);

            // Values within int range are returned as int, so for example "42" gives an int and
            // "3000000000" gives a long.
            if (number >= Int32.MinValue && number <= Int32.MaxValue)
            {
                return Convert.ToInt32(s, (IFormatProvider)formatProvider);
            }

            return number;
        }
        public object nY()
        {
            var variable = new SqlLiteral();
            variable.CopyFrom(this);
            return variable;
        }

        private void CopyFrom(SqlLiteral from)
        {
            _syntacticType.A = from._syntacticType.A;
            _type = from._type;
            _value = from._value;
            // The cached date is rebuilt rather than shared, so changing a copy's date does not
            // touch the original.
            _dateTime = from._dateTime == null ? null : new Asn1Codec.DateValue(from._dateTime.GetDate());
            _format = from._format;
            _culture = from._culture;
        }

        /// <summary>
        /// A single shared null constant is handed out by L(); callers needing to change one should
        /// copy it first.
        /// </summary>
        private static SqlLiteral _nullConstant = new SqlLiteral(SqlLiteralKind.y, "NULL");
    }
}
