/*
 * Implements the UNICODE function, returning as text the numeric code of the first character of
 * its single argument; Info supplies the XML metadata.
 */
namespace SqlFunctions {
	
	using System;
	
	
	/// <summary>
	/// Returns an integer that corresponds to the Unicode encoding of the first character in the input string.
	/// </summary>
	internal class UnicodeFunction2 : FunctionBase, RssFormatterBase {
		
		public string Info() {
			string info = "<mirorel:info title=\'UNICODE(ncharacter_expression)\' desc=\'Returns the integer value def" +
				"ined by the Unicode standard of the first character of the input expression.\'><ns" +
				" prefix=SqlString         name=http://www.formatters.example/formatters/strin" +
				"g /><input name=\'ncharacter_expression\' desc=\'The Unicode character expression.\' req" +
				"=true/><output desc=\'The integer code as defined by the Unicode standard of the fir" +
				"st character.\' xs:type=\'int\'/></mirorel:info>";
			return info;
		}
		
		public override string Evaluate(string[] values) {
			bool valid = (values.Length == 1);
			if (!valid) {
				throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set one parameter.", new object[0]);
			}
			// A null or empty string yields "0" rather than an error.
			if ((values[0] == null) || (values[0].Length == 0)) {
				return Convert.ToString(0);
			}
			// The first UTF-16 code unit is cast to int, e.g. "Abc" gives "65"; a character
			// outside the Basic Multilingual Plane yields only its high surrogate value.
			return Convert.ToString(((int)(values[0][0])));
		}
	}
}
