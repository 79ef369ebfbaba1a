/*
 * Centers the attribute text in a field whose width comes from the required first parameter. Both
 * sides are padded with a fill character taken from the optional second parameter, which defaults
 * to a space.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class CenterFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | center(integer_width[, character])]' desc='Returns the attribute value centered in a string of width specified by the first parameter. Padding is done using the fillchar specified by the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding. If not specified this defaults to a space.' default=' ' /><output desc='The centered string.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			if (parameters.Length < 1)
			{
				throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			}
			char padChar = ' ';
			if (parameters.Length > 1)
			{
				// Only the first character of the second parameter is used as the fill.
				padChar = parameters[1][0];
			}
			long totalWidth = Utilities.ParseInt(parameters[0], 0);
			// Text that is already at least the target width is returned unchanged, and so is any
			// text when the width cannot be parsed, since the width then becomes 0.
			if ((long)value.Length < totalWidth)
			{
				string padding = "";
				long padCount = totalWidth - (long)value.Length;
				// Each side gets half of padCount, rounded down.
				for (int i = 0; i < (int)((decimal)padCount / 2m); i++)
				{
					padding += padChar;
				}
				// When padCount is odd, the extra fill character goes on the left. For example,
				// "ab" at width 7 has padCount 5: two characters per side plus one, so three on
				// the left and two on the right.
				value = padding + ((padCount - (long)((double)padCount / 2.0) == (long)((double)padCount / 2.0)) ? "" : padChar.ToString()) + value + padding;
			}
			string result = value;
			return result;
		}
	}
}
