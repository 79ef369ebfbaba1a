/*
 * Splits a parameter list such as a=1; b="x;y" into RLw name/value entries in an ObjectVector. f
 * first scans the characters with two states, then folds numbered continuation pieces into their
 * first piece and strips charset'language' prefixes from names ending in '*', and finally
 * percent-decodes the flagged values; w and C look entries up by name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using MelmeTro.AppOps;
using MelmeTro.OdataOps;

namespace kwo170n
{
	internal sealed class RLw
	{
		private const int StateName = 0;

		private const int StateValue = 1;

		private string name;

		private string charset;

		private string language;

		private bool encoded;

		private EdY.SharedText value;

		/// <summary>
		/// With trim, strips spaces and tabs from both ends; with unquote, drops at most one
		/// leading and one trailing double quote, each on its own, so a lone quote yields an empty
		/// string.
		/// </summary>
		private static string TrimToken(char[] chars, int start, int end, bool trim, bool unquote)
		{
			if (trim)
			{
				while (start < chars.Length && (chars[start] == ' ' || chars[start] == '\t'))
				{
					start++;
				}
				while (end > start && (chars[end - 1] == ' ' || chars[end - 1] == '\t'))
				{
					end--;
				}
			}
			if (unquote && start < end && chars[start] == '"')
			{
				start++;
			}
			if (unquote && start < end && chars[end - 1] == '"')
			{
				end--;
			}
			return new string(chars, start, end - start);
		}

		public static ObjectVector E(string text)
		{
			return f(text, ';');
		}

		/// <summary>
		/// Replaces each %XX with one byte, then turns the collected bytes into text through the
		/// builder, which is given the charset first.
		/// </summary>
		private static string DecodeValue(string text, string encoding, string lang)
		{
			byte[] bytes = (byte[])Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(text);
			ByteArrayBuilder buffer = new ByteArrayBuilder();
			buffer.T(encoding);
			int position = 0;
			while (position < bytes.Length)
			{
				byte b = bytes[position++];
				// A '%' consumes the next two bytes as one escaped byte; a '%' in the last two
				// positions and other bytes are copied as they are.
				if (b == '%' && position + 1 < bytes.Length)
				{
					b = Asn1Codec.TextCodec2.ParseHexByte(bytes, position);
					position += 2;
				}
				buffer.a(b);
			}
			string result = buffer.H();
			return result;
		}

		public static ObjectVector f(string text, char separator)
		{
			ObjectVector list = new ObjectVector();
			int state = StateName;
			int tokenStart = 0;
			int position = 0;
			string paramName = "";
			string paramValue = "";
			bool inQuotes = false;
			char[] chars = new char[0];
			if (text != null && text.Length > 0)
			{
				chars = text.ToCharArray();
			}
			tokenStart = (position = 0);
			while (position < chars.Length)
			{
				char c = chars[position];
				switch (state)
				{
				case StateName:
					// A ';' before any '=' discards the pending name text, even when another
					// separator was passed, so x; a=1 yields only the entry a.
					if (c == ';')
					{
						tokenStart = position + 1;
					}
					else if (c == '=')
					{
						paramName = TrimToken(chars, tokenStart, position, true, false);
						tokenStart = position + 1;
						state = StateValue;
					}
					break;
				case StateValue:
					// Separators inside quotes stay in the value; an unclosed quote keeps
					// everything up to the end of the text in this value.
					if (c == '"')
					{
						inQuotes = !inQuotes;
					}
					else if (c == separator && !inQuotes)
					{
						paramValue = TrimToken(chars, tokenStart, position, true, true);
						list.u(new RLw(paramName, paramValue));
						tokenStart = position + 1;
						state = StateName;
					}
					break;
				}
				position++;
			}
			// A value still open at the end of the text is kept, while a trailing name without '='
			// is dropped.
			if (state == StateValue)
			{
				paramValue = TrimToken(chars, tokenStart, position, true, true);
				list.u(new RLw(paramName, paramValue));
			}
			string prefix = "";
			string valueCharset = "";
			string valueLanguage = "";
			RLw previous = null;
			int index = 0;
			while (index < list.v())
			{
				RLw param = (RLw)list.i(index);
				paramName = param.m();
				paramValue = param.N();
				// For title*0=a; title*1=b, the first entry is renamed title and prefix becomes
				// title*; the second name starts with that prefix, so its value is appended,
				// giving ab, and it is removed from the list.
				int continuation = paramName.IndexOf("*0", StringComparison.Ordinal);
				if (continuation > 0)
				{
					prefix = TextByteUtil.Sk(paramName, 0, continuation + 1);
					previous = param;
					param.g(TextByteUtil.Sk(paramName, 0, continuation));
				}
				// For utf-8'en'%41 the charset and language are split off only when both quotes
				// exist and the charset is non-empty; either way the entry is marked for decoding.
				if (paramName.EndsWith("*", StringComparison.Ordinal))
				{
					if (continuation < 0)
					{
						param.g(TextByteUtil.Sk(paramName, 0, paramName.Length - 1));
					}
					int first = paramValue.IndexOf('\'', 0);
					int second = paramValue.IndexOf('\'', first + 1);
					if (first > 0 && second > first)
					{
						valueCharset = TextByteUtil.Sk(paramValue, 0, first);
						valueLanguage = TextByteUtil.Sk(paramValue, first + 1, second);
						paramValue = TextByteUtil.BI(paramValue, second + 1);
						param.charset = valueCharset;
						param.language = valueLanguage;
					}
					param.encoded = true;
					param.O(paramValue);
				}
				// The decrement cancels the increment below: after a removal the next entry shifts
				// into this slot, and on a prefix mismatch this same entry is checked again with
				// previous cleared.
				if (previous != null && continuation < 0)
				{
					if (paramName.StartsWith(prefix))
					{
						previous.O(previous.N() + paramValue);
						list.je(index);
					}
					else
					{
						previous = null;
						prefix = "";
					}
					index--;
				}
				index++;
			}
			// Decoding waits until all pieces are joined, so escapes are decoded over the whole
			// merged value.
			index = 0;
			while (index < list.v())
			{
				RLw param = (RLw)list.i(index);
				if (param.encoded)
				{
					param.Decode();
				}
				index++;
			}
			return list;
		}

		public static bool w(ObjectVector list, string paramName)
		{
			int index = 0;
			while (index < list.v())
			{
				RLw param = (RLw)list.i(index);
				if (param.r(paramName))
				{
					return true;
				}
				index++;
			}
			return false;
		}

		/// <summary>
		/// Gives the first match's value, or an empty string when none matches, so an absent name
		/// and an empty value look alike.
		/// </summary>
		public static string C(ObjectVector list, string paramName)
		{
			int index = 0;
			while (index < list.v())
			{
				RLw param = (RLw)list.i(index);
				if (param.r(paramName))
				{
					return param.N();
				}
				index++;
			}
			return "";
		}

		public RLw(string paramName, string paramValue)
		{
			value = new EdY.SharedText();
			name = "";
			value.F = "";
			encoded = false;
			name = paramName;
			value.F = paramValue;
		}

		public void g(string paramName)
		{
			name = paramName;
		}

		public string m()
		{
			return name;
		}

		public void O(string paramValue)
		{
			value.F = paramValue;
		}

		public string N()
		{
			return (string)value.F;
		}

		public bool r(string paramName)
		{
			return TextByteUtil.Be(paramName, name);
		}

		public override string ToString()
		{
			string text = name + "=\"" + (string)value.F + "\"";
			return text;
		}

		private void Decode()
		{
			if (encoded)
			{
				value.F = DecodeValue((string)value.F, charset, language);
			}
		}
	}
}
