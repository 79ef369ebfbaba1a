/*
 * Computes a square root for a formatter call. Format checks that at least one argument is given,
 * parses the first with the shared double parser and returns Math.Sqrt of it as text. Info returns
 * a fixed descriptor string naming the one input and the double output.
 */
using System;

namespace MelmeTro.Formatters
{
	public partial class SqrtFormatter : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='SQRT ( float_expression ) " + "' desc='Returns the square root of the specified float value.'>";
			info += "<ns prefix=SqlMath        name=http://www.formatters.example/formatters/string />";
			info += "<input name='float_expression' desc='The expression of type float.' required='true' />";
			info += "<output desc='The square root of the specified float expression.' xs:type='double'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length < 1)
			{
				throw Asn1Codec.MessageFactory.CreateException("SQRT", "You must set one parameter.", new object[0]);
			}

			double[] numeratorParsed = new double[1];

			if (!Asn1Codec.ValueConverter.TryParseDouble(param[0], numeratorParsed))
			{
				Asn1Codec.ValueConverter.ThrowNumberCastError("SQRT", param[0]);
			}

			// Any arguments after the first are ignored. A negative value gives NaN from
			// Math.Sqrt, which concatenation writes using the current culture.
			return "" + Math.Sqrt(numeratorParsed[0]);
		}
	}
}
