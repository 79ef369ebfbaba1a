/*
 * Implements TAN: Wq parses the first argument as a double and returns its tangent as text, and Iq
 * returns fixed help text.
 */
namespace kwo170n {
    using System.Security;
    using System.Security.Policy;

    public class TanFormatter : TemplateFunctionBase, iw {
        public override string Wq(string[] args) {
            // Only an empty argument array is rejected; extra arguments are accepted and ignored.
            if (args.Length < 1) {
                throw SqlFunctionMessages.f("TAN", "You must set one parameter.", new object[0]);
            }

            double[] dArray = new double[1];
            if (!SqlFunctionHelpers.w(args[0], dArray)) {
                // SqlFunctionHelpers.D is called when the argument does not parse; dArray[0] is then still 0 if
                // that call returns.
                SqlFunctionHelpers.D("TAN", args[0]);
            }

            // Math.Tan takes radians, so an input of 0 returns "0".
            return "" + System.Math.Tan(dArray[0]);
        }

        public string Iq() {
            return @"<mirorel:info title='TAN ( float_expression )' desc='Returns the tangent of the input expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The tangent of the input expression.' xs:type='double'/></mirorel:info>";
        }
    }
}
