/*
 * Wraps a string of 1 to 128 characters in delimiters and doubles each closing delimiter found
 * inside it. A null argument, or a string of any other length, gives null.
 */
using System;
using Asn1Codec;

namespace EvdeFen.Functions
{
	public class QUOTENAME : DbFunction
	{
		public QUOTENAME() : base("QUOTENAME", 16, 1, 2) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null || DbFunction.Converter.GetValueAsString(parameters[0], null).Length <= 0 || DbFunction.Converter.GetValueAsString(parameters[0], null).Length > 128 ) { return null; }

			IConvertible arg = DbFunction.Converter.GetValueAsString(parameters[0], null);

			char quoteChar = ']';

			// Only the first character of the optional second argument is used, and a missing,
			// null or empty one keeps ].
			if (parameters.Length > 1 && parameters[1] != null && DbFunction.Converter.GetValueAsString(parameters[1], null).Length > 0) {
				quoteChar = DbFunction.Converter.GetValueAsString(parameters[1], null)[0];
			}

			// Both [ and ] give the bracket pair [ and ], while any other character is placed on
			// both sides.
			if (quoteChar == '[') {
				quoteChar = ']';
			}

			TextBuilder result = new TextBuilder();

			if (quoteChar == ']') {
				result.Append('[');
			} else {
				result.Append(quoteChar);
			}

			//escape delim
			for (int i = 0; i < ((string)arg).Length; i++) {
				char currentChar =((string) arg)[i];
				// For example, a]b with the default delimiter becomes [a]]b].
				if (currentChar == quoteChar) {
					result.Append(currentChar).Append(currentChar);
				} else {
					result.Append(currentChar);
				}
			}
			result.Append(quoteChar);

			return result.ToString();
		}
	}
}
