/*
 * Implements the UPPER function, returning its single argument converted to uppercase; Info
 * supplies the XML metadata.
 */
namespace SqlFunctions {
	
	
	/// <summary>
	/// Returns a character expression with lowercase character data converted to uppercase.
	/// </summary>
	internal class UpperFunction2 : FunctionBase, RssFormatterBase {
		
		public string Info() {
			string info = "<mirorel:info title=\'UPPER ( character_expression )\' desc=\'Returns the character express" +
				"ion with lowercase character data converted to uppercase.\'><ns prefix=SqlStr" +
				"ing         name=http://www.formatters.example/formatters/string /><input name=\'char" +
				"acter_expression\' desc=\'The character expression.\' required=\'true\' /><output desc=\'The" +
				" string in uppercase.\'/></mirorel:info>";
			return info;
		}
		
		public override string Evaluate(string[] values) {
			// Exactly one argument is required; the error names the function as "upper" rather
			// than by type name.
			bool valid = (values.Length == 1);
			if (!valid) {
				throw ErrorMessages2.CreateException("upper", "You must set one parameter.", new object[0]);
			}
			// A null argument passes through as null instead of throwing.
			if ((values[0] == null)) {
				return null;
			}
			// ToUpper uses the current culture's casing rules.
			return values[0].ToUpper();
		}
	}
}
