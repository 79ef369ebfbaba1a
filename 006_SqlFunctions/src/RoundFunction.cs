/*
 * Implements ROUND, rounding or truncating a number to a given precision and formatting the result
 * with as many decimal places as the input text had. The scale is counted from the raw text, and
 * the value and length are parsed through NumericHelper. ReplicateFunction builds the zero run of
 * the format string.
 */
namespace SqlFunctions {
    using System;

    internal class RoundFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='ROUND ( numeric_expression , integer_length [ ,function ] )' desc='Returns the numeric value rounded to the specified length or precision.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='numeric_expression' desc='The expression of a numeric data type.' required='true' /><input name='length' desc='The precision to round the numeric expression to.' required='true' /><input name='function' desc='The optional type of operation to perform. When the function parameter is omitted or has a value of 0 (default), numeric_expression is rounded. When a value other than 0 is specified, numeric_expression is truncated.' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Two or three arguments are accepted.
            if (args.Length < 2) {
                throw ErrorMessages2.CreateException("ROUND", "You must set at least two parameters.", new object[0]);
            }
            if (args.Length > 3) {
                throw ErrorMessages2.CreateException("ROUND", "You can set at most three parameters.", new object[0]);
            }
            // Scale counts the characters after the first dot in the raw text, so "1.250" gives 3
            // and "12" gives 0.
            int dotIndex = args[0].IndexOf('.');
            int scale = 0;
            if (dotIndex > -1) {
                scale = args[0].Substring(dotIndex + 1).Length;
            }
            double[] value = new double[1];
            if (!NumericHelper.TryParseDouble(args[0], value)) {
                NumericHelper.ThrowCastNumber("ROUND", args[0]);
            }
            int[] length = new int[1];
            if (!NumericHelper.TryParseInt(args[1], length)) {
                NumericHelper.ThrowCastInteger("ROUND", args[1]);
            }
            // A third argument of any nonzero integer switches to truncation, while 0 or no third
            // argument keeps rounding.
            bool truncate = false;
            int[] function = new int[1];
            if (args.Length > 2) {
                if (!NumericHelper.TryParseInt(args[2], function)) {
                    NumericHelper.ThrowCastInteger("ROUND", args[2]);
                }
                if (function[0] != 0) {
                    truncate = true;
                }
            }
            // The value is first rounded to its own scale, then rounded or truncated to the
            // requested length.
            double result = NumericHelper.Round(scale, value[0]);
            if (truncate) {
                result = NumericHelper.Truncate(length[0], result);
            } else {
                result = NumericHelper.Round(length[0], result);
            }
            // A zero result uses 0 as the integer part because the custom format # would print
            // nothing for zero.
            string format = result == 0d ? "0" : "#";
            // With scale 3 the format becomes #.000, so 12.345 rounded to length 1 prints as
            // 12.300.
            if (scale > 0) {
                ReplicateFunction replicate = new ReplicateFunction();
                string[] replicateArgs = new string[2];
                replicateArgs[0] = "0";
                replicateArgs[1] = scale.ToString();
                format = format + "." + replicate.Evaluate(replicateArgs);
            }
            // ToString with a custom format uses the current culture for the decimal separator.
            return result.ToString(format);
        }
    }
}
