
/*
 * Maps a two-argument STARTSWITH call onto a shared startswith formatter. Format checks for
 * exactly two arguments and forwards the text and the prefix, together with the literals "1" and
 * "0". These literals match the 1-or-0 result described by Info.
 */
namespace MelmeTro.Formatters
{
	public class startswith2 : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='STARTSWITH(character_expression, character_prefix)" + "' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='character_expression' desc='The character expression.' req='true'/>";
			info += "<input name='character_prefix' desc='The character prefix to search for.' req='true'/>";
			info += "<output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 2)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "Two parameters are required.", new object[0]);
			}

			return STARTSWITH.Format(param[0], new string[] { param[1], "1", "0" });
		}

		/// <summary>
		/// The instance is created once, when the class is first used, and every startswith2 object
		/// shares it.
		/// </summary>
		static startswith STARTSWITH = new startswith();
	}
}
