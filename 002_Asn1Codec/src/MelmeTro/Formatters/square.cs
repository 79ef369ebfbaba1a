
/*
 * Squares a number. Format requires at least one argument and ignores any others. It parses the
 * first with the shared double parser and returns the value multiplied by itself, as text.
 */
namespace MelmeTro.Formatters
{
	public class square : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='SQUARE ( float_expression ) " + "' desc='Returns the square of the specified float value.'>";
			info += "<ns prefix=SqlMath        name=http://www.formatters.example/formatters/string />";
			info += "<input name='float_expression' desc='The expression of type float.' required='true' />";
			info += "<output desc='The square of the specified float value.' xs:type='double'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length < 1)
			{
				throw Asn1Codec.MessageFactory.CreateException("SQUARE", "You must set one parameter.", new object[0]);
			}

			double[] numeratorParsed = new double[1];

			if (!Asn1Codec.ValueConverter.TryParseDouble(param[0], numeratorParsed))
			{
				Asn1Codec.ValueConverter.ThrowNumberCastError("SQUARE", param[0]);
			}

			// Products beyond the double range become Infinity, which happens for magnitudes above
			// about 1.34e154. Concatenation writes the result in the current culture.
			return "" + (numeratorParsed[0] * numeratorParsed[0]);
		}
	}
}
