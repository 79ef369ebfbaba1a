/*
 * Parses header-style text made of lines like NAME;PARAM=VALUE:TEXT. For each line it passes the
 * first name token and the value to the PushbackSource given to the constructor, then passes each
 * parameter. Folded lines are unfolded before the text is split on CRLF.
 */
namespace Asn1Codec
{
	internal sealed class SettingsParser
	{
		private TokenReader reader;
		private PushbackBuffer.PushbackCursorHolder target = new PushbackBuffer.PushbackCursorHolder();

		public SettingsParser(PushbackSource source)
		{
			target.source = source;
			reader = new TokenReader();
		}

		public void ParseText(string text)
		{
			// A CRLF followed by a space marks a continuation, so "A:b\r\n c" becomes "A:bc".
			text = ItemCollector2.ReplaceText(text, "\r\n ", "");
			int start = 0;
			int end = 0;
			while (start < text.Length)
			{
				end = XmlNamespaceDeclaration.E(text, "\r\n", start);
				if (end == -1)
				{
					end = ValueHelper.MeasureStringLength(text);
				}
				string line = ByteConverter.Substring(text, start, end);
				line = MelmeTro.help.odata.IfHelpPage.NormalizeValue(line);
				ParseLine(line);
				// Steps over the two CRLF characters. When no CRLF is left, end is the text
				// length, so start moves past the end and the loop stops.
				start = end + 2;
			}
		}

		private void ParseLine(string line)
		{
			// For "NOTE;LANG=en:hi" the first pass splits at the first unquoted colon into
			// "NOTE;LANG=en" and "hi". The second pass splits the name on semicolons, giving
			// Ap("NOTE", "hi") and then one AO call for "LANG=en".
			reader.SetSeparator(':');
			reader.SetText(line);
			string name = reader.ReadToken();
			string value = reader.ReadRemainder();
			reader.SetSeparator(';');
			reader.SetText(name);

			if (target.source != null)
			{
				if (reader.HasMore())
				{
					target.source.Ap(reader.ReadToken(), value);
				}

				while (reader.HasMore())
				{
					SiN parameter = ParseParameter(reader.ReadToken(), '=');
					target.source.AO(parameter.y, parameter.h());
				}
			}
		}

		private SiN ParseParameter(string text, char separator)
		{
			TokenReader tokens = new TokenReader();
			SiN parameter = new SiN();
			tokens.SetSeparator(separator);
			tokens.SetText(text);
			if (tokens.HasMore())
			{
				// For "LANG=en", y gets "LANG" and ddz gets "en". When there is no '=', y stays
				// unset and ddz holds the whole text.
				parameter.y = tokens.ReadToken();
			}
			parameter.ddz = tokens.ReadRemainder();
			return parameter;
		}
	}
}
