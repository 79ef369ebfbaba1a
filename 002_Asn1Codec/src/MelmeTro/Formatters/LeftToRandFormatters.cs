/*
 * Implements SQL-style scalar functions as formatter classes, plus the static ValueConverter
 * helper they share for parsing numbers, rounding, random values and raising uniform errors. Each
 * formatter's Format takes an array of string arguments and returns a string. It first checks the
 * argument count, then parses text arguments through ValueConverter or IntParser, computes the
 * value and turns it back into text by concatenating it with an empty string. Three formatters
 * hand their work to a shared static instance of another formatter instead of computing the result
 * themselves. Info returns a fixed XML description of the function's signature, and Format keeps
 * no state between calls.
 */
using System;
using System.Text.RegularExpressions;
using Asn1Codec;

namespace MelmeTro.Formatters
{
    public class left : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='LEFT ( character_expression , integer_expression )' desc='Returns the specified number of characters counting from the left of the specified string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters will be returned counting from the left of character_expression.' required='true' /><output desc='The substring.'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            // An argument count other than two is an error, but a null string argument is not: it
            // yields a null result, as in SQL.
            if (param.Length != 2)
            {
                throw MessageFactory.CreateException("left", "Two parameters are required.");
            }
            if (param[0] == null)
            {
                return null;
            }
            string arg = param[0];
            int num = -1;
            // Any parse failure is swallowed and leaves num at -1, so the negative check below
            // reports both unparsable and negative counts with one message.
            try
            {
                num = Asn1Codec.IntParser.A<string>(param[1], 'ȗ', 552);
            }
            catch (Exception)
            {
            }
            if (num < 0)
            {
                throw MessageFactory.CreateException("left", "The count value requires a positive number.");
            }
            // The count is clamped to the string length, so a count past the end returns the whole
            // string. For example, "abcdef" with 3 gives "abc", and with 10 gives "abcdef".
            string result = ByteConverter.Substring(arg, 0, Math.Min(arg.Length, num));
            return result;
        }
    }
    public class len : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='LEN(string_expression)' desc='Returns the number of characters of the specified string expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string expression.' req='true'/><output desc='The number of characters of the specified string expression.' xs:type='int'/></mirorel:info>";
            return res;
        }

        /// <summary>
        /// One static instance is shared by every len formatter; Format only passes it the
        /// argument, so no per-call state is kept in it.
        /// </summary>
        private static getlength GET_LENGTH = new getlength();

        public override string Format(string[] param)
        {
            if (param.Length != 1)
            {
                throw MessageFactory.CreateException(StringUtil.Fn(this), "You must set one parameter.");
            }

            // The length computation is handed to the shared instance, with an empty array as its
            // extra options. A null argument is passed on as it is.
            string result = GET_LENGTH.Format(param[0], new string[0]);
            return result;
        }
    }
    public class log : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            if (param.Length < 1)
            {
                throw MessageFactory.CreateException("LOG", "At least one parameter is required.");
            }
            // A one-element array serves as the output slot for TryParseDouble. It is reused for
            // the optional base, which is safe because the first value has already been copied
            // into num.
            double[] array = new double[1];
            if (!ValueConverter.TryParseDouble(param[0], array))
            {
                // The helper always throws, so execution never reaches the next line with an
                // unparsed value.
                ValueConverter.ThrowNumberCastError("LOG", param[0]);
            }
            double num = array[0];
            // With no base argument the divisor is ln(e) = 1, so the result is the natural
            // logarithm. Arguments after the second are ignored.
            double num2 = 2.718281828459045;
            if (param.Length > 1 && !ValueConverter.TryParseDouble(param[1], array))
            {
                ValueConverter.ThrowNumberCastError("LOG", param[1]);
            }
            if (param.Length > 1)
            {
                num2 = array[0];
            }
            // The change-of-base rule gives log_b(x) = ln(x) / ln(b); LOG(8, 2) gives about 3.
            // Concatenating with "" formats the double with the current culture's number format.
            string result = "" + (Math.Log(num) / Math.Log(num2));
            return result;
        }
    }
    public class log10 : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            // Only a missing argument is rejected here; any extra arguments are ignored.
            if (param.Length < 1)
            {
                throw MessageFactory.CreateException("LOG10", "You must set one parameter.");
            }
            double[] array = new double[1];
            if (!ValueConverter.TryParseDouble(param[0], array))
            {
                ValueConverter.ThrowNumberCastError("LOG10", param[0]);
            }
            // The parsed value feeds Math.Log10 directly, so zero gives negative infinity and a
            // negative value gives NaN, each formatted as text.
            string result = "" + Math.Log10(array[0]);
            return result;
        }
    }
    public class lower : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            if (param.Length != 1)
            {
                throw MessageFactory.CreateException("lower", "You must set one parameter.");
            }
            // A null argument yields a null result instead of an exception.
            if (param[0] == null)
            {
                return null;
            }
            // ToLower with no culture argument follows the current culture's casing rules.
            string result = param[0].ToLower();
            return result;
        }
    }
    public class ltrim : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='LTRIM(character_expression)' desc='Returns the character expression with leading blanks removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading blanks removed.'/></mirorel:info>";
            return res;
        }
		
		/// <summary>
		/// One shared static instance does the trimming for every ltrim formatter.
		/// </summary>
		private static trimstart TRIM_START = new trimstart();
		
        public override string Format(string[] param)
        {
            if (param.Length != 1)
            {
                throw MessageFactory.CreateException(StringUtil.Fn(this), "You must set one parameter.");
            }
			
			// The argument is forwarded unchanged with an empty options array. Null handling and
			// the choice of which characters to trim are left to that formatter.
			string result = TRIM_START.Format(param[0], new string[0]);
            return result;
        }
    }
}
namespace Asn1Codec
{
    public class ValueConverter
    {
        public static bool TryParseDouble(string input, double[] convertedInputs)
        {
            bool result = false;
            try
            {
                // A parse failure of any kind becomes false. On failure convertedInputs[0] keeps
                // whatever value it held before.
                convertedInputs[0] = AsnNull.ParseDouble<string>(input, 670, 681);
                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Works like TryParseDouble but for integers; the caller gets its value back through the
        /// first array slot.
        /// </summary>
        public static bool TryParseInt(string input, int[] convertedInputs)
        {
            bool result = false;
            try
            {
                convertedInputs[0] = IntParser.A<string>(input, 'Ɓ', 446);
                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Works like TryParseDouble but for floats; every exception is swallowed and reported as
        /// false.
        /// </summary>
        public static bool TryParseFloat(string input, float[] convertedInputs)

        {
            bool result = false;
            try
            {
                convertedInputs[0] = TimeoutGuard.ParseFloatValue<string>(input, 10, 9);
                result = true;
            }
            catch (Exception)
            {
            }
            return result;
        }
        public static long ToInt64(double arg)
        {
            // The cast truncates toward zero, so 2.9 gives 2 and -2.9 gives -2.
            long result = (long)arg;
            return result;
        }
        public static double RandomValue()
        {
            // The seed comes from Clock.F(), so each call seeds a fresh generator.
            double result = SeededRandom(Clock.F());
            return result;
        }

        public static double SeededRandom(long seed)
        {
            // A new generator is built on every call, so the same seed always returns the same
            // first value. RAND(5) gives an identical number each time. The long seed is narrowed
            // to int by the cast.
            Random random = new Random((int)seed);
            double result = random.NextDouble();
            return result;
        }
        /// <summary>
        /// Positive digits scale up, round and scale down; negative digits scale down by
        /// 10^|digits|, round and scale up. For example, 1.25 with 1 digit gives 12.5, then 13,
        /// then 1.3. 1234.5 with -2 gives 12.345, then 12, then 1200.
        /// </summary>
        public static double RoundToDecimals(int digits, double arg)
        {
            double result;
            if (digits == 0)
            {
                result = RoundHalfAway(arg);
            }
            else
            {
                // Zero has already been handled, so this branch sees only negative digit counts.
                if (digits <= 0)
                {
                    double val2 = Math.Pow(10.0, Math.Abs(digits));
                    result = RoundHalfAway(arg / val2) * val2;
                }
                else
                {
                    double val = Math.Pow(10.0, digits);
                    result = RoundHalfAway(arg * val) / val;
                }
            }
            return result;
        }

        public static double RoundHalfAway(double value)
        {
            // The sign is set aside and the magnitude is rounded, so halves move away from zero:
            // -2.5 gives 2.5, then floor(3.0) = 3, then -3.
            int num = (value >= 0.0) ? 1 : -1;
            value = Math.Abs(value);
            double result = (double)num * Math.Floor(value + 0.5);
            return result;
        }

        public static double Normalize(double value)
        {
            // The value is passed straight to RdnSequence.RoundUp and its result is returned
            // unchanged.
            double result = RdnSequence.RoundUp(value, 876, 870);
            return result;
        }

        /// <summary>
        /// This truncates toward zero, so negative values move up. With 1 digit, -1.25 becomes
        /// -12.5, then -12, then -1.2.
        /// </summary>
        public static double RoundTruncated(int digits, double arg)
        {
            double result;
            if (digits == 0)
            {
                result = Math.Truncate(arg);
            }
            else
            {
                if (digits <= 0)
                {
                    double val2 = Math.Pow(10.0, Math.Abs(digits));
                    // A negative digit count truncates at tens, hundreds and so on: 1299 with -2
                    // gives 12.99, then 12, then 1200.
                    result = Math.Truncate(arg / val2) * val2;
                }
                else
                {
                    double val = Math.Pow(10.0, digits);
                    result = Math.Truncate(arg * val) / val;
                }
            }
            return result;
        }

        public static double RadiansToDegrees(double radians)
        {
            // The multiplier is 180/π, the number of degrees in one radian.
            double result = radians * 57.29577951308232;
            return result;
        }
        public static double DegreesToRadians(double degrees)
        {
            // The multiplier is π/180, the number of radians in one degree.
            double result = degrees * 0.017453292519943295;
            return result;
        }

        /// <summary>
        /// These helpers return void but always throw, so a caller's code after the call runs only
        /// when the check passed.
        /// </summary>
        public static void ThrowFloatCastError(string func, string param)
        {
            throw MessageFactory.CreateException(func, "Unable to cast [{0}] to a float.", param);
        }

        public static void ThrowIntegerCastError(string func, string param)
        {
            throw MessageFactory.CreateException(func, "Unable to cast [{0}] to an integer.", param);
        }

        public static void ThrowNumberCastError(string func, string param)
        {
            throw MessageFactory.CreateException(func, "Unable to cast [{0}] to number.", param);
        }

        public static void ThrowPositiveRequired(string func, string param)
        {
            // The offending text is put into the {0} placeholder of the message.
            throw MessageFactory.CreateException(func, "This argument requires a positive number. Provided: [{0}].", param);
        }
    }
}
namespace MelmeTro.Formatters
{
    public class month2 : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='MONTH(date)' desc='Returns the integer that represents the month of the specified date.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that represents the month of the specified date.' xs:type='int'/></mirorel:info>";
            return res;
        }

        /// <summary>
        /// A single static month formatter, shared by every instance, extracts the month.
        /// </summary>
        private static month MONTH = new month();

        public override string Format(string[] param)
        {
            if (param.Length != 1)
            {
                throw MessageFactory.CreateException("MONTH", "You must set one parameter.");
            }
            // The date text is passed on unchanged with an empty options array; parsing and null
            // handling are left to the shared month formatter.
            string result = MONTH.Format(param[0], new string[0]);
            return result;
        }
    }
    public partial class nchar : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            if (param.Length != 1)
            {
                throw MessageFactory.CreateException(StringUtil.Fn(this), "You must set one parameter.");
            }
            // A null argument gives a string made of the single character U+0000, not null.
            if (param[0] == null)
            {
                return "" + '\0';
            }
            int num = -1;
            try
            {
                // As in left, a parse failure is swallowed and leaves num at -1, so it falls into
                // the out-of-range case below.
                num = Asn1Codec.IntParser.A<string>(param[0], 'ä', 219);
            }
            catch (Exception)
            {
            }
            // The accepted range is every UTF-16 code unit, 0 through 65535. A value outside it,
            // or unparsable text, yields null instead of an error.
            if (num < 0 || num > 65535)
            {
                return null;
            }
            return "" + (char)num;
        }
    }
    public partial class patindex : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            // Fewer than two arguments or a null expression gives null. A null or empty pattern,
            // handled below, also gives null.
            if (param.Length < 2 || param[1] == null)
            {
                return null;
            }
            if (param[0] != null && param[0].Length > 0)
            {
                string text = param[0];
                bool flag = false;
                bool flag2 = false;
                // Only a leading or trailing % is treated as a wildcard. The rest of the pattern
                // is escaped, so a % in the middle matches literally.
                if (text.StartsWith("%"))
                {
                    flag = true;
                }
                if (text.EndsWith("%"))
                {
                    flag2 = true;
                }
                if (flag && flag2)
                {
                    // With % at both ends the pattern is not anchored, so the match may start
                    // anywhere in the expression.
                    text = Regex.Escape(ByteConverter.Substring(text, 1, text.Length - 1));
                }
                else
                {
                    if (flag && !flag2)
                    {
                        // A leading % only turns into a "$" anchor, so the text must end the
                        // expression. For example, "%ab" becomes "ab$".
                        text = Regex.Escape(ByteConverter.SubstringFrom(text, 1)) + "$";
                    }
                    else
                    {
                        if (!flag && flag2)
                        {
                            // A trailing % only turns into a "^" anchor, so the text must start
                            // the expression. For example, "a%" becomes "^a".
                            text = "^" + Regex.Escape(ByteConverter.Substring(text, 0, text.Length - 1));
                        }
                        else
                        {
                            // A pattern with no % at either end returns "0" without searching.
                            return "0";
                        }
                    }
                }
                TextBuilder cS = new TextBuilder();
                int num = 0;
                // Regex.Escape leaves '_' alone, so this loop still finds it and replaces each
                // underscore with ".+", which matches one or more characters. Escaped sequences
                // such as "\." are copied as they are.
                while (num < text.Length)
                {
                    char c = text[num];
                    if (c == '_')
                    {
                        cS.Append(".+");
                    }
                    else
                    {
                        cS.Append(c);
                    }
                    num++;
                }
                text = cS.ToString();
                // Singleline lets "." also match newlines, so ".+" can span line breaks in the
                // expression.
                Regex regex = new Regex(text, RegexOptions.Singleline);
                Match match = regex.Match(param[1]);
                if (match.Success)
                {
                    // Regex indexes start at 0 and the result starts at 1. For example, "%ab"
                    // against "xxab" matches at index 2 and returns "3"; no match returns "0".
                    return "" + (match.Index + 1);
                }
                return "0";
            }
            else
            {
                return null;
            }
        }
    }

    public class pi : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            // PI takes no arguments; any argument is an error.
            if (param.Length != 0)
            {
                throw MessageFactory.CreateException("LOG", "No parameters are accepted.");
            }
            // The constant is Math.PI's value, turned into text by the current culture's number
            // format.
            string result = "" + 3.141592653589793;
            return result;
        }
    }
    public class power : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            if (param.Length != 2)
            {
                throw MessageFactory.CreateException("POWER", "Two parameters are required.");
            }
            double[] array = new double[1];
            if (!ValueConverter.TryParseDouble(param[0], array))
            {
                ValueConverter.ThrowNumberCastError("POWER", param[0]);
            }
            double arg = array[0];
            // The shared output slot is overwritten here, after the base has already been copied
            // into arg.
            if (!ValueConverter.TryParseDouble(param[1], array))
            {
                ValueConverter.ThrowNumberCastError("POWER", param[1]);
            }
            double exp = array[0];
			
            // Math.Pow returns NaN for a negative base with a fractional exponent, and that comes
            // back as text rather than an error.
            string result = "" + Math.Pow(arg, exp);
            return result;
        }
    }

    public class quotename : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            if (param.Length < 1)
            {
                throw MessageFactory.CreateException(StringUtil.Fn(this), "At least one parameter is required.");
            }
            if (param.Length > 2)
            {
                throw MessageFactory.CreateException(StringUtil.Fn(this), "You must set two parameters.");
            }
            // An empty string, a null string or a string longer than 128 characters yields null
            // instead of a quoted string.
            if (param[0] == null || param[0].Length <= 0 || param[0].Length > 128)
            {
                return null;
            }
            string text = param[0];
            char c;
            // A missing, null or empty second argument selects brackets. Otherwise only its first
            // character is used as the delimiter.
            if (param.Length <= 1 || param[1] == null || param[1].Length <= 0)
            {
                c = ']';
            }
            else
            {
                c = param[1][0];
            }
            // Both bracket characters are folded into ']' as the closing delimiter, and the
            // opening '[' is written separately below.
            if (c == '[')
            {
                c = ']';
            }
            TextBuilder cS = new TextBuilder();
            if (c == ']')
            {
                cS.Append('[');
            }
            else
            {
                cS.Append(c);
            }
            int num = 0;
            // Each copy of the closing delimiter inside the text is doubled so it cannot end the
            // identifier early. For example, "a]b" becomes "[a]]b]", and with '"' the text a"b
            // becomes "a""b".
            while (num < text.Length)
            {
                char c2 = text[num];
                if (c2 == c)
                {
                    cS.Append(c2).Append(c2);
                }
                else
                {
                    cS.Append(c2);
                }
                num++;
            }
            cS.Append(c);
            return cS.ToString();
        }
    }
    public class radians : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            // Only a missing argument is rejected; any extra arguments are ignored.
            if (param.Length < 1)
            {
                throw MessageFactory.CreateException("RADIANS", "You must set one parameter.");
            }
            double[] array = new double[1];
            if (!ValueConverter.TryParseDouble(param[0], array))
            {
                ValueConverter.ThrowNumberCastError("RADIANS", param[0]);
            }
            string result = "" + ValueConverter.DegreesToRadians(array[0]);
            return result;
        }
    }
    public class rand2 : function, MIRORELFormatter
    {
        public string Info()
        {
            string res = "<mirorel:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></mirorel:info>";
            return res;
        }

        public override string Format(string[] param)
        {
            // With no arguments the value comes from the clock-seeded generator, so results differ
            // between calls.
            if (param.Length == 0)
            {
                return "" + ValueConverter.RandomValue();
            }
            int[] array = new int[1];
            // Only the first argument is read as the seed. An unparsable seed throws, and any
            // other arguments are ignored.
            if (!ValueConverter.TryParseInt(param[0], array))
            {
                ValueConverter.ThrowIntegerCastError("RAND", param[0]);
            }
            // An explicit seed makes the result repeatable, because SeededRandom builds a new
            // generator from that seed on every call.
            string result = "" + ValueConverter.SeededRandom(array[0]);
            return result;
        }
    }
}
