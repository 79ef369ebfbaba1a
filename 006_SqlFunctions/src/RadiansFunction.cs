/*
 * Implements RADIANS, parsing one numeric argument as degrees and returning the
 * NumericHelper.ToRadians conversion as text.
 */
namespace SqlFunctions {
    internal class RadiansFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Only a missing argument is rejected, and any arguments after the first are ignored.
            if (args.Length < 1) {
                throw ErrorMessages2.CreateException("RADIANS", "You must set one parameter.", new object[0]);
            }
            // TryParseDouble fills this one-element array. Text that fails to parse is passed to
            // ThrowCastNumber along with the function name.
            double[] degrees = new double[1];
            if (!NumericHelper.TryParseDouble(args[0], degrees)) {
                NumericHelper.ThrowCastNumber("RADIANS", args[0]);
            }
            return NumericHelper.ToRadians(degrees[0]).ToString();
        }
    }
}
