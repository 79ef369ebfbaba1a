/*
 * Implements SQUARE, parsing one number and returning its product with itself as text.
 */
namespace SqlFunctions {
    internal class SquareFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SQUARE ( float_expression )' desc='Returns the square of the specified float value.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The square of the specified float value.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Only a missing argument is rejected, and anything after the first is ignored.
            if (args.Length < 1) {
                throw ErrorMessages2.CreateException("SQUARE", "You must set one parameter.", new object[0]);
            }
            double[] value = new double[1];
            if (!NumericHelper.TryParseDouble(args[0], value)) {
                NumericHelper.ThrowCastNumber("SQUARE", args[0]);
            }
            // Multiplying in double can overflow to infinity for very large inputs, for example
            // 1e200 squared.
            return (value[0] * value[0]).ToString();
        }
    }
}
