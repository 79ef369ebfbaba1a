
/*
 * Removes trailing blanks by handing off to a shared trimend formatter. Format checks for exactly
 * one argument and passes it, with an empty option array, to the static TRIM_END instance. Null
 * handling and what counts as a blank are therefore decided by that formatter.
 */
namespace MelmeTro.Formatters
{
	public class rtrim : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='RTRIM(character_expression)" + "' desc='Returns the character expression after it removes trailing blanks.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='character_expression' desc='The character expression.' req='true'/>";
			info += "<output desc='The character expression with no trailing blanks.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 1)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must set one parameter.", new object[0]);
			}

			return TRIM_END.Format(param[0], new string[0]);
		}

		static trimend TRIM_END = new trimend();
	}
}
