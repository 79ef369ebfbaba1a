/*
 * Implements the TAN function: Evaluate parses the first argument as a double and returns its
 * tangent as text, while Info supplies the XML metadata describing the function.
 */
namespace SqlFunctions {
	
	using System;
	
	
	/// <summary>
	/// Returns the trigonometric tangent of the input expression.
	/// </summary>
	internal class TanFunction2 : FunctionBase, RssFormatterBase {
		
		public string Info() {
			string info = "<mirorel:info title=\'TAN ( float_expression )\' desc=\'Returns the tangent of the input expression.\'>" +
				"<ns prefix=SqlMath        name=http://www.formatters.example/formatters/st" +
				"ring /><input name=\'float_expression\' desc=\'The expression of type float.\' required=\'tr" +
				"ue\' /><output desc=\'The tangent of the input expression.\' xs:type=\'double\'/></mirorel:info>";
			return info;
		}
		
		public override string Evaluate(string[] args) {
			// The one-element array is passed to NumericHelper.TryParseDouble to receive the
			// parsed value.
			double[] number = new double[1];
			// Arguments beyond the first are accepted and ignored.
			bool valid = (args.Length >= 1);
			if (!valid) {
				throw ErrorMessages2.CreateException("TAN", "You must set one parameter.", new object[0]);
			}
			if (!NumericHelper.TryParseDouble(args[0], number)) {
				NumericHelper.ThrowCastNumber("TAN", args[0]);
			}
			// Math.Tan works in radians, e.g. an input of 0 yields "0".
			string result = (Convert.ToString(Math.Tan(number[0])));
			return result;
		}
	}
}
