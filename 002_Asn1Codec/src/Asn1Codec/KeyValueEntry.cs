/*
 * Parses a separator-delimited list of key=value parameters into an ObjectStack2 of KeyValueEntry
 * objects. ParseEntries first splits the text with a two-state scanner, then joins numbered
 * continuation keys and splits starred values into charset, language and text, then
 * percent-decodes the entries marked as encoded. ContainsKey and FindValue search the finished
 * stack by key.
 */
namespace Asn1Codec
{
	internal sealed partial class KeyValueEntry
	{
		private const int StateKey = 0;

		private const int StateValue = 1;

		/// <summary>
		/// Set only for starred keys whose value starts with charset'language': Type holds the
		/// charset and Value holds the language.
		/// </summary>
		private RdnSequence.NameValuePair charsetInfo;

		/// <summary>
		/// Trimming moves both bounds past whitespace; unquoting then drops at most one leading and
		/// one trailing quote, each checked on its own. For example, ` "a b" ` becomes `a b`.
		/// </summary>
		private static string ExtractToken(char[] chars, int start, int end, bool trim, bool unquote)
		{
			bool flag = trim;
			bool flag2 = flag;
			if (flag2)
			{
				while (start < chars.Length && char.IsWhiteSpace(chars[start]))
				{
					start++;
				}
				while (end > start && char.IsWhiteSpace(chars[end - 1]))
				{
					end--;
				}
			}
			flag = unquote;
			flag2 = flag;
			if (flag2)
			{
				flag = (start < end && chars[start] == '"');
				flag2 = flag;
				if (flag2)
				{
					start++;
				}
				flag = (start < end && chars[end - 1] == '"');
				flag2 = flag;
				if (flag2)
				{
					end--;
				}
			}
			return new string(chars, start, end - start);
		}

		/// <summary>
		/// Uses ';' as the separator.
		/// </summary>
		public static ObjectStack2 Parse(string text)
		{
			return KeyValueEntry.ParseEntries(text, ';');
		}

		private static string DecodePercentEncoded(string text, string charset, string language)
		{
			byte[] array = PemEncodingHelper.EncodeAsciiOrLatin(text);
			ByteBuffer6 buffer = new ByteBuffer6();
			// DecodeAll decodes the collected bytes using the charset given here.
			buffer.SetEncoding(charset);
			int i = 0;
			while (i < array.Length)
			{
				// '%' is followed by two hex digits that form one byte; a '%' in the last two
				// positions and every other byte are appended unchanged.
				byte b = array[i++];
				bool flag = b == 37 && i + 1 < array.Length;
				bool flag2 = flag;
				if (flag2)
				{
					b = TextCodec2.ParseHexByte(array, i);
					i += 2;
				}
				buffer.AppendInt((int)b);
			}
			return buffer.DecodeAll();
		}

		/// <summary>
		/// Pairs are built in three passes. Splitting and continuation joining must both finish
		/// before Decode runs, so that a joined value is decoded as a whole.
		/// </summary>
		public static ObjectStack2 ParseEntries(string text, char separator)
		{
			ObjectStack2 entries = new ObjectStack2();
			int state = StateKey;
			int start = 0;
			int j = 0;
			string key = "";
			string value = "";
			bool inQuotes = false;
			char[] chars = new char[0];
			if (text != null && text.Length > 0)
			{
				chars = text.ToCharArray();
			}
			start = (j = 0);
			while (j < chars.Length)
			{
				char ch = chars[j];
				switch (state)
				{
				case StateKey:
					// Text with no '=' before a ';' is dropped, and the key scan restarts after
					// it.
					if (ch == ';')
					{
						start = j + 1;
					}
					else if (ch == '=')
					{
						key = KeyValueEntry.ExtractToken(chars, start, j, true, false);
						start = j + 1;
						state = StateValue;
					}
					break;
				case StateValue:
					// Quote state lets a separator inside quotes stay in the value. For example,
					// `b="x;y"` yields x;y.
					if (ch == '"')
					{
						inQuotes = !inQuotes;
					}
					else if (ch == separator && !inQuotes)
					{
						value = KeyValueEntry.ExtractToken(chars, start, j, true, true);
						entries.Push(new KeyValueEntry(key, value));
						start = j + 1;
						state = StateKey;
					}
					break;
				}
				j++;
			}
			// Finishes the last pair when the text ends without a separator. Key text still
			// waiting for an '=' is discarded.
			if (state == StateValue)
			{
				value = KeyValueEntry.ExtractToken(chars, start, j, true, true);
				entries.Push(new KeyValueEntry(key, value));
			}
			string prefix = "";
			string charsetName = "";
			string language = "";
			KeyValueEntry continued = null;
			for (int k = 0; k < entries.GetCount(); k++)
			{
				KeyValueEntry entry = (KeyValueEntry)entries.GetAt(k);
				key = entry.GetKey();
				value = entry.GetValue();
				// For `title*0*=us-ascii'en'foo; title*1=bar`, the first key gives prefix "title*"
				// and is renamed "title". The second key starts with that prefix, so its "bar" is
				// appended, giving "foobar", and the second entry is deleted.
				int partIndex = key.IndexOf("*0");
				if (partIndex > 0)
				{
					prefix = key.Substring(0, partIndex + 1);
					continued = entry;
					entry.SetKey(key.Substring(0, partIndex));
				}
				if (key.EndsWith("*"))
				{
					if (partIndex < 0)
					{
						entry.SetKey(key.Substring(0, key.Length - 1));
					}
					// For `us-ascii'en'foo`, the quotes sit at 8 and 11, giving charset
					// "us-ascii", language "en" and value "foo". An empty charset leaves the value
					// unsplit.
					int num2 = value.IndexOf('\'', 0);
					int num3 = value.IndexOf('\'', num2 + 1);
					if (num2 > 0 && num3 > num2)
					{
						charsetName = value.Substring(0, num2);
						language = value.Substring(num2 + 1, num3 - (num2 + 1));
						value = value.Substring(num3 + 1);
						entry.charsetInfo.Type = charsetName;
						entry.charsetInfo.Value = language;
					}
					entry.encoded = true;
					entry.SetValue(value);
				}
				if (continued != null && partIndex < 0)
				{
					if (key.StartsWith(prefix))
					{
						continued.SetValue(continued.GetValue() + value);
						entries.DeleteAt(k);
					}
					else
					{
						continued = null;
						prefix = "";
					}
					// After a deletion, this keeps the next entry from being skipped. After a
					// prefix mismatch, the same entry is visited again with no continuation open.
					k--;
				}
			}
			for (int l = 0; l < entries.GetCount(); l++)
			{
				KeyValueEntry entry = (KeyValueEntry)entries.GetAt(l);
				if (entry.encoded)
				{
					entry.Decode();
				}
			}
			return entries;
		}

		/// <summary>
		/// Compares with MatchesKey, entry by entry, and stops at the first match.
		/// </summary>
		public static bool ContainsKey(ObjectStack2 entries, string key)
		{
			int i = 0;
			while (i < entries.GetCount())
			{
				KeyValueEntry entry = (KeyValueEntry)entries.GetAt(i);
				bool flag = entry.MatchesKey(key);
				bool flag2 = flag;
				if (flag2)
				{
					return true;
				}
				i++;
			}
			return false;
		}

		/// <summary>
		/// Returns the first match. An empty string comes back both for a missing key and for an
		/// empty value.
		/// </summary>
		public static string FindValue(ObjectStack2 entries, string key)
		{
			int i = 0;
			while (i < entries.GetCount())
			{
				KeyValueEntry entry = (KeyValueEntry)entries.GetAt(i);
				bool flag = entry.MatchesKey(key);
				bool flag2 = flag;
				if (flag2)
				{
					return entry.GetValue();
				}
				i++;
			}
			return "";
		}

		public KeyValueEntry(string key, string value)
		{
			this.key = key;
			this.value = value;
		}

		public void SetKey(string key)
		{
			this.key = key;
		}

		public string GetKey()
		{
			return this.key;
		}

		public void SetValue(string value)
		{
			this.value = value;
		}

		public string GetValue()
		{
			return this.value;
		}

		public bool MatchesKey(string key)
		{
			return ByteConverter.EqualsOrdinalIgnoreCase(key, this.key);
		}

		public override string ToString()
		{
			return this.key + "=\"" + this.value + "\"";
		}

		private void Decode()
		{
			bool flag = !this.encoded;
			bool flag2 = !flag;
			if (flag2)
			{
				this.value = KeyValueEntry.DecodePercentEncoded(this.value, this.charsetInfo.Type, this.charsetInfo.Value);
			}
		}

		private string key = "";

		private string value = "";

		/// <summary>
		/// Set by ParseEntries for keys ending in '*'. Decode only acts when this is true.
		/// </summary>
		private bool encoded = false;
	}
}
