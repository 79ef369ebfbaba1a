
/*
 * Reports the sign of a number as text. Format needs exactly one argument, parses it with the
 * shared double parser and returns "0", "-1" or "1".
 */
namespace MelmeTro.Formatters
{
	public class sign : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='SIGN ( numeric_expression ) " + "' desc='Returns the positive sign (1), 0, or negative sign (-1) of the specified expression.'>";
			info += "<ns prefix=SqlMath        name=http://www.formatters.example/formatters/string />";
			info += "<input name='numeric_expression' desc='The expression of an indeterminate data type except for the bit data type.' required='true' />";
			info += "<output desc='The positive sign (1) , 0, or negative sign (-1).' xs:type='int'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 1)
			{
				throw Asn1Codec.MessageFactory.CreateException("SIGN", "You must set one parameter.", new object[0]);
			}

			double[] numeratorParsed = new double[1];

			if (!Asn1Codec.ValueConverter.TryParseDouble(param[0], numeratorParsed))
			{
				Asn1Codec.ValueConverter.ThrowNumberCastError("SIGN", param[0]);
			}

			// Negative zero compares equal to 0 and returns "0". A NaN value fails both
			// comparisons and falls through to "1".
			if (numeratorParsed[0] == 0)
			{
				return "0";
			}
			else if (numeratorParsed[0] < 0)
			{
				return "-1";
			}

			return "1";
		}
	}
}
