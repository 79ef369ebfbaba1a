/*
 * Implements SIGN, parsing one number and returning "1", "0" or "-1" as text.
 */
namespace SqlFunctions {
    internal class SignFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SIGN ( numeric_expression )' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' /><output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Exactly one argument is required.
            if (args.Length != 1) {
                throw ErrorMessages2.CreateException("SIGN", "You must set one parameter.", new object[0]);
            }
            // Parsing goes through TryParseDouble into a one-element array, and failures are
            // reported through ThrowCastNumber.
            double[] value = new double[1];
            if (!NumericHelper.TryParseDouble(args[0], value)) {
                NumericHelper.ThrowCastNumber("SIGN", args[0]);
            }
            // Both 0 and -0 compare equal to 0d, so either returns "0". For example -2.5 returns
            // "-1" and 7 returns "1".
            if (value[0] == 0d) {
                return "0";
            }
            if (value[0] < 0d) {
                return "-1";
            }
            return "1";
        }
    }
}
