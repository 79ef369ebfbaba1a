/*
 * Implements POWER by parsing two numeric text arguments and returning Math.Pow of them as text,
 * with Info describing both required inputs.
 */
namespace SqlFunctions {
    using System;

    internal class PowerFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Exactly two arguments are required, and fewer or more throw.
            if (args.Length != 2) {
                throw ErrorMessages2.CreateException("POWER", "Two parameters are required.", new object[0]);
            }
            // TryParseDouble writes its result into this one-element array. The array is reused
            // for both arguments, so the base must be copied out before the second parse
            // overwrites it.
            double[] parsed = new double[1];
            if (!NumericHelper.TryParseDouble(args[0], parsed)) {
                NumericHelper.ThrowCastNumber("POWER", args[0]);
            }
            double baseValue = parsed[0];
            if (!NumericHelper.TryParseDouble(args[1], parsed)) {
                NumericHelper.ThrowCastNumber("POWER", args[1]);
            }
            double exponent = parsed[0];
            // Math.Pow follows IEEE rules, so a negative base with a fractional exponent gives
            // NaN, which is returned as text rather than raising an error.
            return System.Math.Pow(baseValue, exponent).ToString();
        }
    }
}
