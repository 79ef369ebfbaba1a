/*
 * Reverses a string. Format requires exactly one argument and returns null for a null input.
 * Otherwise it wraps the value in the codec's TextBuilder and returns the text of its reversed
 * form.
 */
using System;
using System.Linq;

namespace MelmeTro.Formatters
{
	public class reverse : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='string_expression' desc='The string.' required='true' />";
			info += "<output desc='The reversed string.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 1)
			{
				throw Asn1Codec.MessageFactory.CreateException("reverse", "You must set one parameter.", new object[0]);
			}

			// A null input yields null rather than an error; only a wrong argument count throws.
			if (param[0] == null)
				return null;

			Asn1Codec.TextBuilder value = new Asn1Codec.TextBuilder(param[0]);

			return value.Reverse().ToString();
		}
	}
}
