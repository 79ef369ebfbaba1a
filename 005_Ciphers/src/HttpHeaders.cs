using System;
using System.Collections;

namespace Ciphers {
	internal sealed class HttpHeaders {
		ObjectList headers;

		HtmlResponseWriter.TagContext source;

		static bool IsSpaceOrTab(char c) {
			return c == ' ' || c == '\t';
		}

		internal HttpHeaders() {
			source = new HtmlResponseWriter.TagContext();
			source.Text = "";
			headers = new ObjectList();
		}

		internal HttpHeaders(string text) {
			source = new HtmlResponseWriter.TagContext();
			source.Text = "";
			headers = new ObjectList();
			this.SetText(text);
			this.ParseStoredHeaders();
		}

		public void SetText(string text) {
			source.Text = text;
		}

		public int HeaderCount() {
			return headers.GetCount();
		}

		public string NameAt(int index) {
			return ((ArgumentList)headers.ItemAt(index)).GetRecordValue();
		}

		public string ValueAt(int index) {
			return ((ArgumentList)headers.ItemAt(index)).GetText();
		}

		public void ParseStoredHeaders() {
			LoadHeaders(headers, source.Text);
		}

		internal static string GetHeaderName(string line) {
			// Returns "" for null, empty, or a line that starts with space or tab. A line with no
			// colon is returned whole.
			if (line == null || AtomFeedWriter3.GetStringLength(line, 'ʰ', 716) == 0 || IsSpaceOrTab(KeyParser.GetCharAt(line, 0, 529, 'ȗ'))) {
				return "";
			}
			int index = DotIndexFinder.f(line, ':', 143, 233);
			if (index == -1) {
				index = AtomFeedWriter3.GetStringLength(line, '͗', 811);
			}
			return ByteConverter.Substring(line, 0, index);
		}

		/// <summary>
		/// A folded or empty line is returned as it is. Otherwise the value starts after ": " if
		/// present, else after the first ':'. A line with no colon gives "".
		/// </summary>
		internal static string GetHeaderValue(string line) {
			if (line == null || AtomFeedWriter3.GetStringLength(line, 'ˈ', 692) == 0 || IsSpaceOrTab(KeyParser.GetCharAt(line, 0, 60, ':'))) {
				return ByteConverter.SubstringFromIndex(line, 0);
			}
			int index = CatchKeyword.CompareText(line, ": ", 147, 167);
			if (index != -1) {
				return ByteConverter.SubstringFromIndex(line, index + 2);
			}
			index = DotIndexFinder.f(line, ':', 165, 195);
			return index == -1 ? "" : ByteConverter.SubstringFromIndex(line, index + 1);
		}

		public static void LoadHeaders(ObjectList list, string text) {
			ParseHeaders(list, text, null);
		}

		/// <summary>
		/// Parses raw header text into name/value entries, clearing the list first. A line that
		/// starts with space or tab after CRLF is joined to the previous one, keeping the CRLF.
		/// When error is given, only the last bad line's message is kept in error[0].
		/// </summary>
		public static void ParseHeaders(ObjectList list, string text, string[] error) {
			ArrayListHelper.f<ArrayList>(list, 636, 631);
			if (text == null || AtomFeedWriter3.GetStringLength(text, 'c', 31) == 0) {
				return;
			}
			int position = 0;
			while (position < text.Length) {
				string line = "";
				// Builds one logical line. The loop ends at a CRLF not followed by space or tab,
				// or at the end of the text.
				while (position < AtomFeedWriter3.GetStringLength(text, '˓', 687)) {
					int end = SignedDataSequence.FindIndex(text, "\r\n", position, 'Ę', 318);
					if (end == -1) {
						int start = position;
						position = AtomFeedWriter3.GetStringLength(text, 'Ď', 370);
						line = MelmeTro.BeldeVio.ListFeeds.ConcatStrings(line, ByteConverter.SubstringFromIndex(text, start), 788, 879);
						break;
					}
					line = MelmeTro.BeldeVio.ListFeeds.ConcatStrings(line, ByteConverter.Substring(text, position, end), 689, 714);
					position = end + 2;
					// Stops at the end of the text as well, so the character read below is never
					// past the end.
					if (position == AtomFeedWriter3.GetStringLength(text, ' ', 92) || !IsSpaceOrTab(KeyParser.GetCharAt(text, position, 545, 'ȧ'))) {
						break;
					}
					line = MelmeTro.BeldeVio.ListFeeds.ConcatStrings(line, "\r\n", 756, 655);
				}
				// Blank lines, such as the empty line after the last header, add no entry.
				if (AtomFeedWriter3.GetStringLength(line, 'Ơ', 476) == 0) {
					continue;
				}
				int index = 0;
				bool quoted = false;
				// A colon between double quotes does not end the name. For example, "\"a:b\": c"
				// gives the name "\"a:b\"".
				while (index < AtomFeedWriter3.GetStringLength(line, 'ɯ', 531)) {
					char c = KeyParser.GetCharAt(line, index, 439, 'Ʊ');
					if (c == '"') {
						quoted = !quoted;
					}
					if (c == ':' && !quoted) {
						break;
					}
					index++;
				}
				if (index < AtomFeedWriter3.GetStringLength(line, '̴', 840)) {
					// The post-increment skips the colon, so the value scan starts just after it.
					string name = ValidateTag.TrimText(ByteConverter.Substring(line, 0, index++), 227, '\u0080');
					while (index < AtomFeedWriter3.GetStringLength(line, 'ģ', 351) && IsSpaceOrTab(line[index])) {
						index++;
					}
					string value = ByteConverter.SubstringFromIndex(line, index).Trim();
					// An entry whose name is blank after trimming adds its value to the last entry
					// in the list instead of making a new one; with no entry yet it is its own entry.
					if (name.Length == 0 && list.GetCount() > 0) {
						((ArgumentList)list.Pop()).AppendArgument(value);
					} else {
						list.AddItem(new ArgumentList(name, value));
					}
				} else if (error != null) {
					error[0] = Pbkdf2.JoinStrings("Invalid header line '", line, "'.", 'ϗ', 'ϟ');
				}
			}
		}

		/// <summary>
		/// Writes each entry as "name: value" plus CRLF. An entry with an empty name is written as
		/// " value" plus CRLF.
		/// </summary>
		public static string JoinHeaders(ObjectList list) {
			string result = "";
			for (int index = 0; index < list.GetCount(); index++) {
				ArgumentList header = (ArgumentList)list.ItemAt(index);
				if (AtomFeedWriter3.GetStringLength(header.GetRecordValue(), 'Ȟ', 610) > 0) {
					result = Pbkdf2.JoinStrings(result, header.GetRecordValue(), ":", 'ο', 'η');
				}
				result = IdleFilter.ConcatStrings(result, " ", header.GetText(), "\r\n", 353, 322);
			}
			return result;
		}

		/// <summary>
		/// The match follows MatchesValue on each entry, and the first match wins.
		/// </summary>
		public static bool ContainsHeader(ObjectList list, string name) {
			for (int index = 0; index < list.GetCount(); index++) {
				if (((ArgumentList)list.ItemAt(index)).MatchesValue(name)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A null list gives null, and so does a name that is not found.
		/// </summary>
		public static ArgumentList FindHeader(ObjectList list, string name) {
			if (list == null) {
				return null;
			}
			for (int index = 0; index < list.GetCount(); index++) {
				ArgumentList header = (ArgumentList)list.ItemAt(index);
				if (header.MatchesValue(name)) {
					return header;
				}
			}
			return null;
		}

		/// <summary>
		/// A missing header gives "", so callers cannot tell it from a present but empty value.
		/// </summary>
		public static string FindValue(ObjectList list, string name) {
			ArgumentList header = FindHeader(list, name);
			if (header == null) {
				return "";
			}
			return header.GetText();
		}

		/// <summary>
		/// Unlike the parser, a CRLF followed by space or tab is dropped, so the continuation joins
		/// the line directly. A CRLF at the very end of the text is dropped too.
		/// </summary>
		public static string UnfoldLines(string text) {
			string result = "";
			int position = 0;
			while (position < text.Length) {
				int end = SignedDataSequence.FindIndex(text, "\r\n", position, 'Ĺ', 287);
				if (end < 0) {
					result = MelmeTro.BeldeVio.ListFeeds.ConcatStrings(result, ByteConverter.SubstringFromIndex(text, position), 857, 802);
					position = AtomFeedWriter3.GetStringLength(text, 'ʪ', 726);
				} else {
					result = MelmeTro.BeldeVio.ListFeeds.ConcatStrings(result, ByteConverter.Substring(text, position, end), 72, 51);
					position = end + 2;
					if (!(position >= AtomFeedWriter3.GetStringLength(text, 'ʸ', 708) || IsSpaceOrTab(KeyParser.GetCharAt(text, position, 6, '\0')))) {
						result = result + "\r\n";
					}
				}
			}
			return result;
		}

		internal static double ConvertToDouble<T0>(T0 value, int key, char check) {
			if (((check ^ key) - 119) == 0) {
				return Convert.ToDouble((object)value);
			}
			return 61.98421967868359;
		}

		internal static bool DelegatesDiffer<T0, T1>(T1 first, T0 second, short key, char check) where T0: Delegate where T1: Delegate {
			if (((check ^ key) - 102) == 0) {
				return (Delegate)first != (Delegate)second;
			}
			return true;
		}
	}
}
