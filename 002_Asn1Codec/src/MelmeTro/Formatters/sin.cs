/*
 * Computes the sine of an angle given in radians. Format needs exactly one argument, parses it
 * with the shared double parser and returns Math.Sin of it, turned into text by string
 * concatenation.
 */
using System;

namespace MelmeTro.Formatters
{
	public class sin : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='SIN ( float_expression ) " + "' desc='Returns the trigonometric sine of the angle in radians.'>";
			info += "<ns prefix=SqlMath        name=http://www.formatters.example/formatters/string />";
			info += "<input name='float_expression' desc='The float expression specifying the angle in radians.' required='true' />";
			info += "<output desc='The trigonometric sine.' xs:type='double'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 1)
			{
				throw Asn1Codec.MessageFactory.CreateException("SIN", "You must set one parameter.", new object[0]);
			}

			double[] numeratorParsed = new double[1];

			if (!Asn1Codec.ValueConverter.TryParseDouble(param[0], numeratorParsed))
			{
				Asn1Codec.ValueConverter.ThrowNumberCastError("SIN", param[0]);
			}

			// Concatenation formats the double with the current culture, so the decimal separator
			// follows that culture. An infinite input gives NaN.
			return "" + Math.Sin(numeratorParsed[0]);
		}
	}
}
