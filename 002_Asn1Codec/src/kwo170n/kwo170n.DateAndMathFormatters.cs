/*
 * Implements the SQL-style template functions DATETIME2FROMPARTS, DATETIMEFROMPARTS, DAY, DEGREES,
 * ENDSWITH, EOMONTH, EXP, EXPR, FLOOR and FORMAT, each as a class deriving from
 * TemplateFunctionBase and implementing iw. Every class pairs Iq, which returns a fixed XML
 * descriptor of the function's title, inputs and output, with Wq, which takes the call's arguments
 * as strings, checks their count and returns the result as a string. Bad input is reported through
 * exceptions built by SqlFunctionMessages.f or ua, or by handing the bad text to a
 * SqlFunctionHelpers method. DAY and ENDSWITH delegate to static formatter instances shared by all
 * callers, while EXPR keeps per-instance state in f. Several classes also carry small static
 * generic helpers that wrap one framework call and do not read their trailing key parameters.
 */
namespace kwo170n {
    using System;
    using System.Collections;
    using System.Data.Common;
    using System.Globalization;
    using System.Reflection;
    using System.Security.Cryptography;
    using System.Windows.Forms;

    public partial class nZi : TemplateFunctionBase, iw {
        /// <summary>
        /// Returns a constant XML descriptor listing the eight required integer inputs in the same
        /// order Wq reads them from args; nothing in the text is parsed or checked here.
        /// </summary>
        public string Iq() {
            return "<mirorel:info title='DATETIME2FROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='fractions' desc='The integer expression specifying the fractions of the second.' req=true/><input name='precision' desc='The integer expression specifying the precision of the fraction.' req=true/><output desc='The datetime value for the specified date and time and with the specified precision.' xs:type='datetime'/></mirorel:info>";
        }

        /// <summary>
        /// Requires exactly eight arguments, converts each in turn with Convert.ToInt32 and stops
        /// at the first failure with a message naming that argument. A null argument converts to 0
        /// instead of failing. The date and time up to seconds go through EHa, and the fraction is
        /// appended afterwards as text shaped by the precision.
        /// </summary>
        public override string Wq(string[] args) {
            int year, month, day, hour, minute, second, fraction, precision;
            if (args.Length != 8) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Eight parameters are required.", new object[0]);
            }
            try {
                // Any exception from the conversion, whether FormatException for non-numeric text
                // or OverflowException for values beyond Int32, is replaced by the
                // argument-specific message and the original exception is dropped.
                year = System.Convert.ToInt32(args[0]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Year is not a valid value.", new object[0]);
            }
            try {
                month = System.Convert.ToInt32(args[1]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Month is not a valid value.", new object[0]);
            }
            try {
                day = System.Convert.ToInt32(args[2]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Day is not a valid value.", new object[0]);
            }
            try {
                hour = System.Convert.ToInt32(args[3]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Hour is not a valid value.", new object[0]);
            }
            try {
                minute = System.Convert.ToInt32(args[4]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Minutes is not a valid value.", new object[0]);
            }
            try {
                second = System.Convert.ToInt32(args[5]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Seconds is not a valid value.", new object[0]);
            }
            try {
                fraction = System.Convert.ToInt32(args[6]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Fraction is not valid.", new object[0]);
            }
            try {
                precision = System.Convert.ToInt32(args[7]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Precision parameter is not valid.", new object[0]);
            }
            // Only the first six values reach EHa; fraction and precision never do, so the
            // fraction is not range-checked against the precision or against one second.
            EHa date = new EHa(year, month, day, hour, minute, second);
            // The base text stops at whole seconds; a fractional part is appended below only when
            // fractionText ends up non-empty.
            string result = date.lv("yyyy-MM-dd HH:mm:ss");
            string fractionText = ConcatProxy.K<object, object>("", (object) fraction, '\u0382', 'Ͻ');
            // A precision wider than the fraction's digit count left-pads with zeros, a narrower
            // one truncates to the leading digits, and zero or negative drops the fraction
            // entirely. Example: fraction 5 with precision 3 gives "005"; fraction 1234 with
            // precision 2 gives "12".
            if (precision > aR.h<string>(fractionText, 'ϴ', 'Α')) {
                // padding is the number of zeros the loop below prepends, one per pass, so the
                // padded text ends up exactly precision characters long.
                int padding = precision - aR.h<string>(fractionText, 'ț', 'ɾ');
                while (padding > 0) {
                    fractionText = "0" + fractionText;
                    padding--;
                }
            } else if (precision > 0) {
                fractionText = Ek.M(fractionText, 0, precision) as string;
            } else {
                fractionText = "";
            }
            // Zero or negative precision leaves fractionText empty, so the result keeps the plain
            // seconds form with no trailing dot.
            if (fractionText.Length > 0) {
                result = result + "." + fractionText;
            }
            return result;
        }

        /// <summary>
        /// Removes item from list through ArrayList.Remove, which drops only the first matching
        /// element and does nothing when none matches; key1 and key2 are not read.
        /// </summary>
        internal static void K<T0, T1>(T0 list, T1 item, int key1, short key2)
            where T0 : ArrayList {
            list.Remove(item);
        }

        /// <summary>
        /// Reports whether value appears among the table's values via Hashtable.ContainsValue, a
        /// linear scan over every entry; key1 and key2 are not read.
        /// </summary>
        internal static bool x<T0, T1>(T1 table, T0 value, char key1, char key2)
            where T1 : Hashtable {
            return table.ContainsValue(value);
        }
    }

    public class nZu : TemplateFunctionBase, iw {
        /// <summary>
        /// Returns a constant XML descriptor listing seven required integer inputs, ending with
        /// milliseconds, in the order Wq reads them.
        /// </summary>
        public string Iq() {
            return "<mirorel:info title='DATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_milliseconds)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req=true/><input name='month' desc='The integer expression specifying the month.' req=true/><input name='day' desc='The integer expression specifying the day.' req=true/><input name='hour' desc='The integer expression specifying the hour.' req=true/><input name='minute' desc='The integer expression specifying the minute.' req=true/><input name='seconds' desc='The integer expression specifying the seconds.' req=true/><input name='milliseconds' desc='The integer expression specifying the milliseconds.' req=true/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></mirorel:info>";
        }

        /// <summary>
        /// Uses the same per-argument conversion as DATETIME2FROMPARTS, with seven arguments and a
        /// seventh value of milliseconds that is handed straight to EHa instead of being appended
        /// as text.
        /// </summary>
        public override string Wq(string[] args) {
            int year, month, day, hour, minute, second, millisecond;
            if (args.Length != 7) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "You must set seven parameters.", new object[0]);
            }
            try {
                year = System.Convert.ToInt32(args[0]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Year is not a valid value.", new object[0]);
            }
            try {
                month = System.Convert.ToInt32(args[1]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Month is not a valid value.", new object[0]);
            }
            try {
                day = System.Convert.ToInt32(args[2]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Day is not a valid value.", new object[0]);
            }
            try {
                hour = System.Convert.ToInt32(args[3]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Hour is not a valid value.", new object[0]);
            }
            try {
                minute = System.Convert.ToInt32(args[4]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Minutes is not a valid value.", new object[0]);
            }
            try {
                second = System.Convert.ToInt32(args[5]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Seconds is not a valid value.", new object[0]);
            }
            try {
                millisecond = System.Convert.ToInt32(args[6]);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Milliseconds are not a valid value.", new object[0]);
            }
            // The "fff" pattern requests three fractional digits to carry the millisecond value;
            // this call sits outside any try block, so whatever EHa throws for out-of-range parts
            // reaches the caller unchanged.
            return new EHa(year, month, day, hour, minute, second, millisecond).lv("yyyy-MM-dd HH:mm:ss.fff");
        }
    }

    public class nZZ : TemplateFunctionBase, iw {
        /// <summary>
        /// Shared by every nZZ instance, so all DAY calls go through this one object.
        /// </summary>
        private static Ejk dayFormatter = new Ejk();

        public string Iq() {
            return "<mirorel:info title='DAY(date)' desc='Returns the integer that specifies the day component of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string that specifies the date.' req=true/><output desc='The integer that specifies the day of the specified date.' xs:type='int'/></mirorel:info>";
        }

        public override string Wq(string[] args) {
            if (args.Length != 1) {
                // Unlike most functions here, the error names the function with the literal "DAY"
                // rather than StringTools.FA(this).
                throw SqlFunctionMessages.f("DAY", "You must set one parameter.", new object[0]);
            }
            // Only the date text is passed, with an empty option array; the direct cast below
            // throws InvalidCastException if lW returns a non-string object and lets null through.
            object result = dayFormatter.lW(args[0], new string[0]);
            return (string) result;
        }
    }

    public class Ekk : TemplateFunctionBase, iw {
        public string Iq() {
            return "<mirorel:info title='DEGREES ( numeric_expression )' desc='Returns the angle in degrees for the angle specified in radians.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The angle in radians, an expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The angle in degrees for the angle specified in radians.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Parses the one argument as a double via SqlFunctionHelpers.w, handing the function name
        /// and raw text to SqlFunctionHelpers.D when w returns false, then turns
        /// SqlFunctionHelpers.i's value into text through ConcatProxy.K.
        /// </summary>
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw SqlFunctionMessages.f("DEGREES", "You must set one parameter.", new object[0]);
            }
            // The one-element array is passed to w and its single slot is read afterwards as the
            // number to convert.
            double[] value = new double[1];
            if (!SqlFunctionHelpers.w(args[0], value)) {
                SqlFunctionHelpers.D("DEGREES", args[0]);
            }
            return ConcatProxy.K<object, object>("", (object) SqlFunctionHelpers.i(value[0]), 'ͽ', '̂');
        }

        /// <summary>
        /// Returns culture.Calendar as it stands; key1 and key2 are not read.
        /// </summary>
        internal static Calendar G<T0>(T0 culture, int key1, char key2)
            where T0 : CultureInfo {
            return culture.Calendar;
        }
    }

    public class Ekn : TemplateFunctionBase, iw {
        /// <summary>
        /// Shared by every Ekn instance, so all ENDSWITH calls go through this one object.
        /// </summary>
        private static Ejn endsWithFormatter = new Ejn();

        public string Iq() {
            return "<mirorel:info title='ENDSWITH(character_expression, character_suffix)' desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_suffix' desc='The character suffix to search for.' req='true'/><output desc='Returns 1 if character_expression ends with character_suffix; otherwise, 0.' xs:type='int'/></mirorel:info>";
        }

        public override string Wq(string[] args) {
            if (args.Length != 2) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Two parameters are required.", new object[0]);
            }
            // The suffix goes first in the option array, followed by "1" and "0", the two outputs
            // the descriptor promises for a match and a miss; the as-cast yields null rather than
            // throwing if lW returns a non-string.
            return endsWithFormatter.lW(args[0], new string[] { args[1], "1", "0" }) as string;
        }
    }

    public partial class EkE : TemplateFunctionBase, iw {
        public string Iq() {
            return "<mirorel:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true /><input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' /><output desc='The date of the last day of the month.' xs:type='date'/></mirorel:info>";
        }

        /// <summary>
        /// Accepts one or two arguments: a start date, parsed by EHa.f, and an optional month
        /// offset. Any EHa.f failure is replaced by the start_date message, and the final date is
        /// emitted in the yyyy-MM-dd pattern.
        /// </summary>
        public override string Wq(string[] args) {
            if (args.Length < 1) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "At least one parameter is required.", new object[0]);
            }
            if (args.Length > 2) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "You must set two parameters.", new object[0]);
            }
            string startDate = args[0];
            // Stays empty when only one argument is given, so monthsToAdd keeps its default of 0.
            string monthsText = "";
            if (args.Length > 1) {
                monthsText = args[1];
            }
            int monthsToAdd = 0;
            // A null start_date is rejected before EHa.f is tried, as is any value for which aR.h
            // returns zero or less.
            if (startDate == null || aR.h<string>(startDate, 'ǀ', 'ƥ') <= 0) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "The value for start_date is not a valid date.", new object[0]);
            }
            EHa date;
            try {
                date = EHa.f(startDate);
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "The value for start_date is not a valid date.", new object[0]);
            }
            try {
                // A null or empty second argument leaves monthsToAdd at 0; the surrounding try
                // turns any exception raised here into the month_to_add message.
                if (monthsText != null && aR.h<string>(monthsText, '˽', 'ʘ') > 0) {
                    monthsToAdd = aR.h<string>(monthsText, '\u0095', 'ó');
                }
            } catch (Exception) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "The value for month_to_add must be an integer.", new object[0]);
            }
            // date.a receives one more than monthsToAdd, so with no offset it receives 1; the EHa
            // built next takes only year and month from date, with the day fixed at 1, before
            // u(-1) is applied to it.
            date.a(monthsToAdd + 1);
            EHa endOfMonth = new EHa(date.ys(), date.yP(), 1);
            endOfMonth.u(-1);
            return endOfMonth.lv("yyyy-MM-dd");
        }

        /// <summary>
        /// Forces a full garbage collection and then processes pending Windows Forms messages on
        /// the calling thread; neither parameter is read.
        /// </summary>
        internal static void x(short key1, char key2) {
            GC.Collect();
            Application.DoEvents();
        }

        /// <summary>
        /// Returns the custom attributes on member via MemberInfo.GetCustomAttributes, passing
        /// inherit through; key1 and key2 are not read.
        /// </summary>
        internal static object[] y<T0>(T0 member, bool inherit, char key1, short key2)
            where T0 : MemberInfo {
            return member.GetCustomAttributes(inherit);
        }
    }

    public class EkR : TemplateFunctionBase, iw {
        public string Iq() {
            return "<mirorel:info title='EXP ( float_expression )' desc='Returns the exponential value of the specified float expression. For example, EXP(LOG(20)) is 20.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' req=true /><output desc='The exponent of the float expression.' xs:type='float''/></mirorel:info>";
        }

        /// <summary>
        /// Parses the argument as a float via SqlFunctionHelpers.C, handing the function name and
        /// raw text to SqlFunctionHelpers.K on failure, then passes Euler's number e and the float
        /// to Raw.d and converts the returned value to text through ConcatProxy.K.
        /// </summary>
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw SqlFunctionMessages.f("EXP", "You must set one parameter.", new object[0]);
            }
            // A float keeps only about seven significant digits, so the input is narrowed to that
            // precision before it reaches Raw.d even though e is given as a double.
            float[] value = new float[1];
            if (!SqlFunctionHelpers.C(args[0], value)) {
                SqlFunctionHelpers.K("EXP", args[0]);
            }
            return ConcatProxy.K<object, object>("", (object) Raw.d(2.718281828459045, value[0], 851, '̓'), 'Β', 'ϭ');
        }

        /// <summary>
        /// Joins all parts with no separator via string.Concat; key1 and key2 are not read.
        /// </summary>
        internal static string f(string[] parts, char key1, int key2) {
            return string.Concat(parts);
        }
    }

    public partial class EkF : TemplateFunctionBase, iw {
        public string Iq() {
            return "<mirorel:info title='EXPR ( expression )' desc='Evaluates the expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The expression. Operators allowed are +, -, *, /, ==, !=, >, <, >=, and <=.' required='true' /><output desc='The value of the expression.' xs:type='string'/></mirorel:info>";
        }

        /// <summary>
        /// Needs at least one argument: the first is the expression text and any further ones are
        /// passed on to evaluation. Build failures and evaluation failures are both rethrown as ua
        /// with the function name and the text from StringTools.FK.
        /// </summary>
        public override string Wq(string[] args) {
            if (args.Length < 1) {
                throw SqlFunctionMessages.f("EXPR", "You must set one parameter.", new object[0]);
            }
            string text = args[0];
            EHk expression = null;
            // When OrdinalKeyList.b reports the text against f, the expression is taken from f.e;
            // otherwise EHk.Q builds it from the text and it is handed to f.t keyed by that same
            // text.
            if (OrdinalKeyList.b<object, System.Collections.Hashtable>(f, text, 146, '\u0096')) {
                expression = f.e(text);
            } else {
                try {
                    expression = EHk.Q(text);
                    f.t(text, expression);
                } catch (Exception ex) {
                    // Because f.t comes after EHk.Q inside the try, nothing is handed to f when
                    // building throws.
                    throw new ua("EXPR", StringTools.FK(ex));
                }
            }
            // Holds one slot for each argument after the expression text; a call with only the
            // expression gives an empty array, and E.T is asked to move args.Length - 1 items
            // starting at index 1.
            string[] arguments = new string[args.Length - 1];
            E.T((Array) args, 1, (Array) arguments, 0, args.Length - 1);
            object result;
            // Only ExpressionEvaluationException is wrapped into ua; any other exception thrown by
            // J propagates unchanged.
            try {
                result = expression.J(arguments);
            } catch (ExpressionEvaluationException ex) {
                throw new ua("EXPR", StringTools.FK((Exception) ex));
            }
            // A non-string result from J becomes null through the as-cast instead of failing.
            return result as string;
        }

        /// <summary>
        /// Each EkF instance assigns its own new nn&lt;string, EHk&gt; to f, so f is not shared
        /// between instances.
        /// </summary>
        public EkF() {
            f = new nn<string, EHk>();
        }
    }

    public class Ekg : TemplateFunctionBase, iw {
        public string Iq() {
            return "<mirorel:info title='FLOOR ( numeric_expression )' desc='Returns the largest integer less than or equal to the numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The largest integer less than or equal to the specified number.' xs:type='int'/></mirorel:info>";
        }

        /// <summary>
        /// Parses the argument as a double via SqlFunctionHelpers.w, reporting bad text through
        /// SqlFunctionHelpers.D, then runs value[0] through RCS.F and SqlFunctionHelpers.Q before
        /// converting the result to text with ConcatProxy.K.
        /// </summary>
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw SqlFunctionMessages.f("FLOOR", "You must set one parameter.", new object[0]);
            }
            double[] value = new double[1];
            if (!SqlFunctionHelpers.w(args[0], value)) {
                SqlFunctionHelpers.D("FLOOR", args[0]);
            }
            return ConcatProxy.K<object, object>("", (object) SqlFunctionHelpers.Q(RCS.F(value[0], '͉', 804)), 'Õ', 'ª');
        }

        /// <summary>
        /// Loads an assembly from the file path held in path via Assembly.LoadFrom; the double cast
        /// requires path to be a string at run time or it throws InvalidCastException, and key1 and
        /// key2 are not read.
        /// </summary>
        internal static Assembly f<T0>(T0 path, short key1, char key2)
            where T0 : class {
            return Assembly.LoadFrom((string) (object) path);
        }
    }

    public class Ekd : TemplateFunctionBase, iw {
        public string Iq() {
            return "<mirorel:info title='FORMAT(value, format)' desc='Returns the value formatted with the specified format.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to format.' req='true' /><input name='format' desc='The string specifying the syntax of the date format.' req='true'/><output desc='The formatted string.'/></mirorel:info>";
        }

        /// <summary>
        /// Tries the value as a date first and formats it with EHa.lv and the caller's pattern. If
        /// parsing or formatting throws, it tries the value as a decimal with NumberStyles.Any and
        /// the provider from nMw.f, formatting that through EdL.Y, and otherwise returns the value
        /// unchanged.
        /// </summary>
        public override string Wq(string[] args) {
            decimal number = default;
            // A null args array is rejected here before Length is read, unlike the other functions
            // in this file.
            if (args == null || args.Length != 2) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "Two parameters are required.", new object[0]);
            }
            string value = args[0];
            string format = args[1];
            object result;
            try {
                EHa date = EHa.f(value);
                result = date.lv(format);
            } catch (Exception) {
                if (nCn.L<IFormatProvider, string>(value, NumberStyles.Any, nMw.f('z', 103), ref number, 108, 8)) {
                    result = EdL.Y<string>(ref number, format, 949, 999);
                } else {
                    result = value;
                }
            }
            // The direct cast throws InvalidCastException if either formatting path produced a
            // non-string object.
            return (string) result;
        }

        /// <summary>
        /// Exports dsa's key parameters via DSA.ExportParameters, including the private part only
        /// when includePrivateParameters is true; key1 and key2 are not read.
        /// </summary>
        internal static DSAParameters t<T0>(T0 dsa, bool includePrivateParameters, int key1, char key2)
            where T0 : DSA {
            return dsa.ExportParameters(includePrivateParameters);
        }

        /// <summary>
        /// Sets the parameter's Size property to size; key1 and key2 are not read.
        /// </summary>
        internal static void f<T0>(T0 parameter, int size, char key1, short key2)
            where T0 : DbParameter {
            parameter.Size = size;
        }
    }
}
