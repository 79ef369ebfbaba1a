/*
 * Parses one "name=value" string into a name, an optional bracketed suffix and a value, and
 * converts the value on demand. The constructor does all the parsing once. The getters and As
 * methods only read the stored fields, and GetIndex caches its conversion of the suffix. A value
 * wrapped in quotes loses the quotes, and when dequoting is requested its backslash escapes are
 * decoded. The conversion methods throw OpmlException with code 0xca when they cannot parse the
 * value.
 */
using System;
using nsoftware.core;
namespace Asn1Codec
{
	internal sealed  class ConfigEntry2
	{
		internal sealed class Sentinel
		{
			internal byte Code;
		}
		/// <summary>
		/// The one-argument constructor parses without decoding escapes.
		/// </summary>
		public ConfigEntry2(System.String s) : this(s, false) { }
		/// <summary>
		/// -1 means not yet computed; GetIndex fills it lazily.
		/// </summary>
		private int index = -1;
		private String suffix = "";
		/// <summary>
		/// True only when the input had no '=' separator.
		/// </summary>
		private bool noValue = false;
		private String entryName = "";
		private String entryValue = "";
		public ConfigEntry2(String name_value, bool dequote_value)
		{
			// Null or empty input leaves every field at its default: empty name, value and suffix,
			// and noValue false.
			if (name_value != null && name_value.Length > 0)
			{
				int pos = nsoftware.core.CHTTPContextWrapper.IndexOfString(name_value, "=", 826, '\u0311');
				if (pos == -1)
				{
					// Without '=' the whole trimmed input becomes the name and the value stays
					// empty.
					noValue = true;
					entryName = nsoftware.core.CHTTPContextWrapper.TrimString(name_value, '\u039F', 950);
				}
				else
				{
					entryName = nsoftware.core.CHTTPContextWrapper.TrimString(name_value.Substring(0, pos), '\u0090', 185);
					// A trailing '=', as in "a=", leaves the value empty.
					if (pos < name_value.Length - 1)
					{
						entryValue = nsoftware.core.CHTTPContextWrapper.TrimString(name_value.Substring(pos + 1), '\u011A', 307);
					}
					if (TripleDesHelper.MatchStrings(entryValue, "\"", 373, 326))
					{
						// The closing quote is dropped only if present, so "\"ab" and "\"ab\""
						// both yield "ab". Trace for "\"ab\"": length 4, ePos becomes 3, and
						// Substring(1, 2) gives "ab". A lone quote gives ePos 1 and an empty
						// value.
						int ePos = entryValue.Length;
						if (ePos > 1 && (CryptoHelpers.GetCharAt(entryValue, ePos - 1, 321, 362) == '"')) ePos--;
						entryValue = entryValue.Substring(1, (ePos - 1));
						if (dequote_value)
						{
							TextBuilder sb = new TextBuilder();
							for (int i = 0; i < entryValue.Length; ++i)
							{
								// A backslash in the last position has no following character, so
								// it is copied literally.
								if ((CryptoHelpers.GetCharAt(entryValue, i, 617, 578) == '\\') && (i + 1 < entryValue.Length))
								{
									++i;
									if ((CryptoHelpers.GetCharAt(entryValue, i, 313, 274) == 'r'))
									{
										sb.Append('\r');
									}
									else if ((CryptoHelpers.GetCharAt(entryValue, i, 119, 92) == 'n'))
									{
										sb.Append('\n');
									}
									else if ((CryptoHelpers.GetCharAt(entryValue, i, 1003, 960) == 't'))
									{
										sb.Append('\t');
									}
									else
									{
										// Any other escaped character, such as a quote or a
										// backslash, is kept without its backslash.
										sb.Append(CryptoHelpers.GetCharAt(entryValue, i, 617, 578));
									}
								}
								else
								{
									sb.Append(CryptoHelpers.GetCharAt(entryValue, i, 524, 551));
								}
							}
							entryValue = sb.ToText();
						}
					}
				}
				// Only the name is searched, so brackets inside the value never form a suffix.
				pos = nsoftware.core.CHTTPContextWrapper.IndexOfString(entryName, "[", 401, '\u01BA');
				if (pos != -1)
				{
					int ePos = RequestOptions.FindIndex(entryName, "]", pos, '\u039D', '\u03ED');
					// An unclosed bracket makes the suffix run to the end of the name.
					if (ePos < 0) ePos = entryName.Length;
					if (ePos != pos)
					{
						suffix = TextCodec3.SubstringRange(entryName, (pos + 1), ePos).Trim();
					}
					// The bracketed part is cut out and any text after ']' is joined back on, so
					// "key[2]x" gives name "keyx" and suffix "2".
					entryName = TextCodec3.SubstringRange(entryName, 0, pos) + ((ePos == entryName.Length) ? "" : (entryName.Substring(ePos + 1)));
				}
			}
		}
		public int GetIndex()
		{
			if (index < 0)
			{
				try
				{
					// A failed conversion is swallowed, which leaves index at -1 so the next call
					// tries again.
					index = KeyStoreEntry.LookupTableIndex(suffix, '\u00A3', 214);
				}
				catch (Exception e)
				{ }
			}
			return index;
		}
		public String GetSuffix()
		{
			return suffix;
		}
		public bool HasNoValue()
		{
			return noValue;
		}
		public bool IsNamed(String name)
		{
			return TextCodec3.EqualsIgnoreCase(entryName, name);
		}
		public String GetName()
		{
			return entryName;
		}
		public String GetRawValue()
		{
			return entryValue;
		}
		/// <summary>
		/// GetValue and GetRawValue return the same field.
		/// </summary>
		public String GetValue()
		{
			return entryValue;
		}
		public bool AsBool()
		{
			String t = nsoftware.core.CHTTPContextWrapper.TrimString(FileServer.ToLowerText(entryValue, 131, '\u008F'), '\u024D', 612);
			// Matching uses the lowered, trimmed value, so " YES " counts as true.
			if (XmlName.AreEqual(t, "1", 175, 216) || XmlName.AreEqual(t, "yes", 232, 159) || XmlName.AreEqual(t, "true", 849, 806))
			{
				return true;
			}
			else if (XmlName.AreEqual(t, "0", 893, 778) || XmlName.AreEqual(t, "no", 624, 519) || XmlName.AreEqual(t, "false", 357, 274))
			{
				return false;
			}
			else
			{
				throw new OpmlException(0xca, "Error parsing boolean value \"" + entryName + "\": [" + entryValue + "]");
			}
		}
		public int AsInt()
		{
			String lvalue = nsoftware.core.CHTTPContextWrapper.TrimString(FileServer.ToLowerText(entryValue, 1004, '\u03E0'), '\u00B8', 145);
			try
			{
				// A "0x" prefix switches to hexadecimal, so "0x1F" gives 31; the long result is
				// cast to int.
				if (TripleDesHelper.MatchStrings(lvalue, "0x", 606, 621))
				{
					return (int)TextCodec3.ParseHexLong(lvalue.Substring(2));
				}
				else
				{
					return KeyStoreEntry.LookupTableIndex(lvalue, '\u016C', 281);
				}
			}
			catch (Exception e)
			{
				// Any parse failure is rethrown with the entry name and its unaltered value.
				throw new OpmlException(0xca, "Error parsing integer value \"" + entryName + "\": [" + entryValue + "]");
			}
		}
		public long AsLong()
		{
			String lvalue = nsoftware.core.CHTTPContextWrapper.TrimString(FileServer.ToLowerText(entryValue, 612, '\u0268'), '`', 73);
			try
			{
				if (TripleDesHelper.MatchStrings(lvalue, "0x", 719, 764))
				{
					return TextCodec3.ParseHexLongStrict(lvalue.Substring(2));
				}
				else
				{
					return ExponentPart.F(lvalue, 687, '\u0299');
				}
			}
			catch (Exception e)
			{
				throw new OpmlException(0xca, "Error parsing long value \"" + entryName + "\": [" + entryValue + "]");
			}
		}
	}
}
