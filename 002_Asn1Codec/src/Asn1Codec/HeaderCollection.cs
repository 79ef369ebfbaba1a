using System;

namespace Asn1Codec
{
	internal sealed partial class HeaderCollection
	{
		#region Fields

		private static bool shiftOn(char ch)
		{
			return ch == ' ' || ch == '\t';
		}

		private EntryList _tokens;
		private FtpSession.ScratchHolder args; // request args

		#endregion
		#region Constructors

		internal HeaderCollection()
		{
			args = new FtpSession.ScratchHolder();
			args.Payload = "";
			_tokens = new EntryList();
		}

		internal HeaderCollection(string httpRequest)
		{
			args = new FtpSession.ScratchHolder();
			args.Payload = "";
			_tokens = new EntryList();
			SetRawText(httpRequest);
			Parse();
		}
		#endregion
		public void SetRawText(string httpRequest)
		{
			args.Payload = httpRequest;
		}
		#region others methods

		public int GetCount()
		{
			return _tokens.GetCount();
		}

		public string GetNameAt(int i)
		{
			return ((TextAccumulator)_tokens.GetItem(i)).GetName();
		}

		public string GetValueAt(int i)
		{
			return ((TextAccumulator)_tokens.GetItem(i)).GetValue();
		}

		public void Parse()
		{
			ParseInto(_tokens, args.Payload);
		}

		internal static string GetHeaderName(string line)
		{
			string name;
			// A line starting with a space or tab is a continuation of the previous header, so it
			// has no name. A line with no colon uses the whole line as the name.
			if (line != null && ValueHelper.MeasureStringLength<string>(line, 995, 1014) != 0 && !shiftOn(ColumnVisitor.ReadCharAt<string>(line, 0, 'ȕ', 'ɺ')))
			{
				int i = ResponseState.FindCharIndex<string>(line, ':', 'ɣ', 'ɟ');
				if (i == -1)
					i = ValueHelper.MeasureStringLength<string>(line, 845, 856);
				name = BufferHelper.Substring(line, 0, i);
			}
			else
			{
				name = "";
			}
			return name;
		}

		internal static string GetHeaderValue(string line)
		{
			object value;
			if (line != null && ValueHelper.MeasureStringLength<string>(line, 106, 127) != 0 && !shiftOn(ColumnVisitor.ReadCharAt<string>(line, 0, '¥', 'Ê')))
			{
				// When the first colon is followed by a space, that single space is dropped. A
				// continuation line returns the whole line as its value.
				int i = ResponseState.FindCharIndex<string>(line, ':', 'õ', 'É');
				if (i != -1 && i + 1 < ValueHelper.MeasureStringLength<string>(line, 106, 127) && ColumnVisitor.ReadCharAt<string>(line, i + 1, '¥', 'Ê') == ' ')
				{
					value = BufferHelper.Substring2(line, i + 2);
				}
				else
				{
					i = ResponseState.FindCharIndex<string>(line, ':', 'õ', 'É');
					value = i == -1 ? "" : BufferHelper.Substring2(line, i + 1);
				}
			}
			else
			{
				value = line == null ? "" : BufferHelper.Substring2(line, 0);
			}
			return (string)value;
		}

		public static void ParseInto(EntryList _tokens, string httpRequest)
		{
			ParseLines(_tokens, httpRequest, null);
		}

		public static void ParseLines(EntryList _tokens, string httpRequest, string[] error)
		{
			TableInfoCollection.ClearList<System.Collections.ArrayList>(_tokens, 23, 48);
			if (httpRequest == null || ValueHelper.MeasureStringLength<string>(httpRequest, 989, 968) == 0)
			{
				return;
			}

			int i = 0;
			while (i < httpRequest.Length)
			{
				// Parse out each line
				string line = "";
				while (i < ValueHelper.MeasureStringLength<string>(httpRequest, 743, 754))
				{
					// Lines end at CRLF. Text after the last CRLF becomes the final line.
					int bn = XmlNamespaceDeclaration.E<string, string>(httpRequest, "\r\n", i, 602, 546); // get @next\r\n
					if (bn == -1)
					{
						int start = i;
						i = ValueHelper.MeasureStringLength<string>(httpRequest, 120, 109);
						line = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(line, BufferHelper.Substring2(httpRequest, start), 530, 'ȫ');
						break;
					}
					line = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(line, BufferHelper.Substring(httpRequest, i, bn), 26, '#');
					i = bn + 2;
					// A following line that starts with a space or tab is folded into the current
					// header, keeping the CRLF between the two parts.
					if (i != ValueHelper.MeasureStringLength<string>(httpRequest, 307, 294) && shiftOn(ColumnVisitor.ReadCharAt<string>(httpRequest, i, 'Ȩ', 'ɇ')))
					{
						line = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(line, "\r\n", 557, 'Ȕ');
						continue; // there's a space, it's a multi line header
					}
					else break;
				}
				// break the line into tokens
				if (ValueHelper.MeasureStringLength<string>(line, 212, 193) == 0)
				{
					continue;
				}

				// Colons inside double quotes are skipped when looking for the separator between
				// name and value.
				bool inQuotes = false;
				int j = 0;
				for (; j < ValueHelper.MeasureStringLength<string>(line, 946, 935); j++)
				{
					char ch = ColumnVisitor.ReadCharAt<string>(line, j, 'č', 'Ţ');
					if (ch == '\"')
						inQuotes = !inQuotes;
					if (ch == ':' && !inQuotes)
						break;
				}
				if (j >= ValueHelper.MeasureStringLength<string>(line, 794, 783))
				{
					// A line with no unquoted colon is skipped. Only the latest such error is kept
					// in error[0].
					if (null != error)
						error[0] = MessageFormatter.FormatMessage<string, string, string>("Invalid header line '", line, "'.", 'ʆ', 682);
					continue;
				}
				string name = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.Substring(line, 0, j++), 325, 'ħ');
				while (j < ValueHelper.MeasureStringLength<string>(line, 586, 607) && shiftOn(line[j]))
					j++;

				string value = BufferHelper.Substring2(line, j).Trim();
				// An empty name, as in ":value", appends to the previous header. If that line
				// comes first it is added as its own entry.
				if (name.Length == 0 && _tokens.GetCount() > 0)
					((TextAccumulator)_tokens.GetLastItem()).AppendToken(value);
				else
					_tokens.AddItem(new TextAccumulator(name, value));
			}
		}

		public static string Serialize(EntryList _tokens)
		{
			string result = "";
			for (int i = 0; i < _tokens.GetCount(); i++)
			{
				TextAccumulator token = (TextAccumulator)_tokens.GetItem(i);
				if (ValueHelper.MeasureStringLength<string>(token.GetName(), 936, 957) > 0)
					result = MessageFormatter.FormatMessage<string, string, string>(result, token.GetName(), ":", '¬', 128);
				result = ParameterHandlerBase.ConcatStrings<string, string, string, string>(result, " ", token.GetValue(), "\r\n", '͂', 875);
			}
			return result;
		}

		public static bool ContainsName(EntryList _tokens, string value)
		{
			for (int i = 0; i < _tokens.GetCount(); i++)
			{
				TextAccumulator token = (TextAccumulator)_tokens.GetItem(i);
				if (token.MatchesName(value))
				{
					return true;
				}
			}
			return false;
		}

		public static TextAccumulator FindHeader(EntryList _tokens, string value)
		{
			if (_tokens == null)
			{
				return null;
			}
			for (int i = 0; i < _tokens.GetCount(); i++)
			{
				TextAccumulator token = (TextAccumulator)_tokens.GetItem(i);
				if (token.MatchesName(value))
				{
					return token;
				}
			}
			return null;
		}

		public static string GetValueOf(EntryList _tokens, string field)
		{
			TextAccumulator header = FindHeader(_tokens, field);
			object result;
			if (header != null)
			{
				result = header.GetValue();
			}
			else
			{
				result = "";
			}
			return result as string;
		}

		/// <summary>
		/// Joins folded lines. CRLF is kept only when the next line starts with something other
		/// than a space or tab, and also dropped at the end of the text.
		/// </summary>
		public static string Unfold(string line)
		{
			string ps = "";
			int j = 0;
			while (j < line.Length)
			{
				int i = XmlNamespaceDeclaration.E<string, string>(line, "\r\n", j, 58, 66); // get @next carriage return, newline.
				if (i < 0)
				{
					ps = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ps, BufferHelper.Substring2(line, j), 328, 'ű');
					j = ValueHelper.MeasureStringLength<string>(line, 911, 922);
				}
				else
				{
					ps = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ps, BufferHelper.Substring(line, j, i), 24, '!');
					j = i + 2;
					if (!(j >= ValueHelper.MeasureStringLength<string>(line, 921, 908) || shiftOn(ColumnVisitor.ReadCharAt<string>(line, j, 'ğ', 'Ű'))))
						ps = ps + "\r\n";
				}
			}

			return ps;
		}
		#endregion

		internal sealed class ExpressionHolder
		{
			internal EvdeFen.Sql.SqlValueExpression Expression;

			internal ExpressionHolder()
			{
			}
		}
	}
}
