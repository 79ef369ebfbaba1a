
/*
 * Maps a three-argument REPLACE call onto a shared replace formatter. Format requires a non-null
 * array of exactly three arguments and returns null if any argument is null. Otherwise it passes
 * the source string first, with the pattern and replacement as a two-element array, to the static
 * REPLACE instance.
 */
namespace MelmeTro.Formatters
{
	public class replace2 : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' />";
			info += "<input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/>";
			info += "<input name='string_replacement' desc='The replacement string.' req='true'/>";
			info += "<output desc='The new string.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param == null || param.Length != 3)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must set three parameters.", new object[0]);
			}

			// A null in any position returns null before the shared formatter is reached, so that
			// formatter only ever sees non-null strings from here.
			if (param[0] == null || param[1] == null || param[2] == null)
				return null;

			return REPLACE.Format(param[0], new string[] { param[1], param[2] });
		}

		/// <summary>
		/// The instance is created once, when the class is first used, and every replace2 object
		/// shares it.
		/// </summary>
		static replace REPLACE = new replace();
	}
}
