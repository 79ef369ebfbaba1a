/*
 * Implements SQRT, parsing one number and returning Math.Sqrt of it as text.
 */
namespace SqlFunctions {
    using System;

    internal class SqrtFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SQRT ( float_expression )' desc='Returns the square root of the specified float value.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square root of the specified float expression.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Only a missing argument is rejected, and extra ones are ignored.
            if (args.Length < 1) {
                throw ErrorMessages2.CreateException("SQRT", "You must set one parameter.", new object[0]);
            }
            double[] value = new double[1];
            if (!NumericHelper.TryParseDouble(args[0], value)) {
                NumericHelper.ThrowCastNumber("SQRT", args[0]);
            }
            // Negative input is not rejected: Math.Sqrt returns NaN, whose text is returned.
            return System.Math.Sqrt(value[0]).ToString();
        }
    }
}
