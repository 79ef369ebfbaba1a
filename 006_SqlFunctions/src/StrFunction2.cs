/*
 * Implements STR, converting a number to text of a fixed maximum length with an optional number of
 * decimals. Evaluate parses and validates the arguments and reserves a character for the sign. It
 * fills with asterisks when the integer part cannot fit, and otherwise appends as many rounded
 * decimals as the remaining length allows. ToLong, ToText and RoundTo are small wrappers over a
 * cast, ToString and Math.Round.
 */
namespace SqlFunctions {
    using System;

    internal class StrFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='STR ( float_expression [ , integer_length [ , integer_decimal ] ] )' desc='Returns the character data converted from the numeric data. For example, STR(123.45, 6, 1) returns 123.5.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='float_expression' desc='The float expression.' req='true' /><input name='length' desc='The optional total length to return. This includes decimal point, sign, digits, and spaces. The default is 10.'/><input name='decimal' desc='The optional number of places to the right of the decimal point. The decimal must be less than or equal to 16.'/><output desc='The string.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            double number = 0d;
            if (args.Length < 1) {
                throw ErrorMessages2.CreateException("STR", "You must set one parameter.", new object[0]);
            }
            if (args.Length > 3) {
                throw ErrorMessages2.CreateException("STR", "You can set at most three parameters.", new object[0]);
            }
            // double.Parse uses the current culture, and any failure becomes the STR error.
            try {
                number = double.Parse(args[0]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException("STR", "You must provide a number to convert.", new object[0]);
            }
            // Length defaults to 10. When a length is given, a failed parse leaves -1 so it falls
            // into the positive-length error.
            int length = 10;
            if (args.Length > 1) {
                length = -1;
                try {
                    length = int.Parse(args[1]);
                } catch (System.Exception) {
                }
                if (length < 0) {
                    throw ErrorMessages2.CreateException("STR", "You must specify a positive number for the length.", new object[0]);
                }
            }
            // A length of 0 returns null.
            if (length == 0) {
                return null;
            }
            // Without a third argument decimals stays -1, which later returns only the integer
            // part. Explicit values above 16 are capped at 16.
            int decimals = -1;
            if (args.Length > 2) {
                try {
                    decimals = int.Parse(args[2]);
                } catch (System.Exception) {
                }
                if (decimals < 0) {
                    throw ErrorMessages2.CreateException("STR", "You must provide a positive number for the decimal parameter.", new object[0]);
                }
                if (decimals > 16) {
                    decimals = 16;
                }
            }
            string sign = "";
            // A negative number is made positive, and the sign takes one character of the length.
            if (number < 0d) {
                sign = "-";
                number = System.Math.Abs(number);
                length--;
            }
            long integerPart = ToLong(System.Math.Floor(number));
            string text = "";
            // If the integer digits do not fit, the result is that many asterisks, so 12345 with
            // length 3 gives ***.
            if (ToText(integerPart).Length > length) {
                while (length-- > 0) {
                    text += "*";
                }
                return text;
            }
            text = ToText(integerPart);
            // length now holds the characters left after the integer digits.
            length -= text.Length;
            if (decimals <= 0) {
                return sign + text;
            }
            // At least two characters must remain, one for the point and one for a digit, before
            // any decimals are added.
            if (length <= 1) {
                return sign + text;
            }
            length--;
            text += ".";
            // The fraction is rounded to the requested decimals. If rounding carries to 1, the
            // integer part is incremented instead, so 9.996 with length 10 and 2 decimals becomes
            // 10.00.
            double fraction = number % 1d;
            fraction = RoundTo(decimals, fraction);
            if (fraction >= 1d) {
                fraction -= 1d;
                text = ToText(integerPart + 1) + ".";
            }
            int digits = System.Math.Min(length, decimals);
            // Adding 1 before scaling keeps leading zeros. A fraction of 0.0625 with 4 digits
            // becomes 10625, and dropping the first character leaves 0625.
            return sign + text + ToText(ToLong((fraction + 1d) * System.Math.Pow(10d, digits))).Substring(1);
        }

        /// <summary>
        /// The cast truncates toward zero.
        /// </summary>
        private static long ToLong(double value) {
            long result = (long)value;
            return result;
        }

        private static string ToText(long value) {
            string result = value.ToString();
            return result;
        }

        /// <summary>
        /// Math.Round with a digit count uses its default midpoint rule, rounding half to even.
        /// </summary>
        private static double RoundTo(int decimals, double value) {
            double result = System.Math.Round(value, decimals);
            return result;
        }
    }
}
