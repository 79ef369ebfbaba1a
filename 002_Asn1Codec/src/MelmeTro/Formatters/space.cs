/*
 * Builds a string of N spaces. Format needs exactly one argument and returns an empty string for
 * null. Otherwise it converts the count with Convert.ToInt32 and appends one space per count.
 */
using System;
using System.Linq;
using System.Text;

namespace MelmeTro.Formatters
{
	public class space : function, MIRORELFormatter
	{


		public string Info()
		{
			string info = "<mirorel:info title='SPACE(repeatcount)" + "' desc='Returns the string that consists of repeated spaces.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='repeatcount' desc='The number of spaces.' required='true' />";
			info += "<output desc='The string of spaces.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 1)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must set one parameter.", new object[0]);
			}

			if (param[0] == null)
				return "";

			int lim = 0;

			// A count that fails to convert is swallowed and leaves lim at 0. Bad input and
			// negative counts therefore both give an empty string rather than an error.
			try
			{
				lim = System.Convert.ToInt32(param[0]);
			}
			catch (System.Exception)
			{
			}

			System.Text.StringBuilder result = new System.Text.StringBuilder();

			while (lim > 0)
			{
				result.Append(' ');
				lim--;
			}

			return result.ToString();
		}
	}
}
