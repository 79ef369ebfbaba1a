/*
 * Implements SIN, parsing one numeric argument as an angle in radians and returning Math.Sin of it
 * as text.
 */
namespace SqlFunctions {
    using System;

    internal class SinFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SIN ( float_expression )' desc='Returns the trigonometric sine of the angle in radians.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' /><output desc='The trigonometric sine.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Exactly one argument is required.
            if (args.Length != 1) {
                throw ErrorMessages2.CreateException("SIN", "You must set one parameter.", new object[0]);
            }
            // TryParseDouble fills this one-element array, and bad text is reported through
            // ThrowCastNumber.
            double[] angle = new double[1];
            if (!NumericHelper.TryParseDouble(args[0], angle)) {
                NumericHelper.ThrowCastNumber("SIN", args[0]);
            }
            // No degree conversion happens here, so an input of 3.14159 gives a value near 0.
            return System.Math.Sin(angle[0]).ToString();
        }
    }
}
