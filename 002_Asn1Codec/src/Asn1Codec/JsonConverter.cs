/*
 * Converts between an item's attributes and a flat JSON object whose values are all strings.
 * Reading loads the whole stream into memory and hands the text to a JsonTextReader, whose
 * callbacks arrive through the IItemWriter methods. Text accumulates in state.A. A closing name
 * either pushes the item or stores the unescaped buffer as an output attribute. Callback errors
 * are kept in state.q, and ReadFrom rethrows them once parsing returns. Writing lists the input
 * item's attributes, optionally narrowed by its "prefix" attribute, and emits each one as an
 * escaped key and value pair.
 */
using System;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class JsonConverter : ItemFormatter, IItemWriter
	{
		void IItemWriter.WriteStart(string c) { this.AppendText(c); }
		void IItemWriter.WriteEnd(string c) { this.ProcessText(c); }
		void IItemWriter.WriteIndexed(int c, string d) { this.Fail(c, d); }
		void IItemWriter.WriteText(string c) { this.IgnoreText(c); }
		void IItemWriter.WriteComment(string c) { this.StartElement(c); }
		/// <summary>
		/// Shared parse state: q holds the most recently recorded exception, and A holds the text
		/// gathered for the current value. Initialize resets both.
		/// </summary>
		private MelmeTro.core.CloseHttpConnection.CloseFailureInfo state = new MelmeTro.core.CloseHttpConnection.CloseFailureInfo();

		private static string JsonTag = "json";

		private static string EmptyString = "";

		public override void Initialize()
		{
			this.state.q = null;
			this.state.A = new TextBuilder();
		}

		/// <summary>
		/// Reads the whole stream into memory before parsing, so the reader sees the full text in
		/// one call; any error recorded by a callback is rethrown afterwards as an mirorel:read
		/// failure.
		/// </summary>
		public override void ReadFrom(StreamReader c)
		{
			EnsureContext();
			JsonTextReader reader = new JsonTextReader(this, new object());
			reader.SetUseCustomAwtEventQueue(false);
			reader.SetCommentFlag(false);
			char[] buffer = new char[1024];
			TextBuilder text = new TextBuilder();
			int num = 0;
			try
			{
				while ((num = EvdeFen.Functions.RIGHT.ReadChars<TextReader>(c, buffer, 0, 1024, 399, 402)) > 0)
				{
					text.AppendCharsRange(buffer, 0, num);
				}
			}
			catch (Exception)
			{
				throw new MIRORELException("mirorel:read", "Unable to read from the file.");
			}
			reader.AppendText(ValueHelper2.ConvertToString<object>(text, '\u0172', 337));
			// Callbacks never throw into the reader, so any failure they recorded surfaces here,
			// after the whole text has been parsed.
			if (this.state.q != null)
			{
				throw new MIRORELException("mirorel:read", this.state.q.Message);
			}
		}

		public override void WriteTo(StreamWriter c)
		{
			EnsureContext();
			MIRORELItem item = (MIRORELItem)GetContext().GetInputItem();
			try
			{
				StreamAdapter.WriteText<TextWriter, string>(c, "{", '\u02E7', 718);
				string prefix = item.GetAttr("prefix");
				string[] names = new string[0];
				if (prefix != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, "", 274, 367))
				{
					// A prefix without a colon is widened, so "dc" becomes "dc:*". With no prefix,
					// every attribute is listed.
					if (ResponseState.FindCharIndex<string>(prefix, ':', '\u00BD', '\u0081') == -1)
					{
						prefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, ":*", 200, '\u00F1');
					}
					names = item.ListAttrs(prefix);
				}
				else
				{
					names = item.ListAttrs();
				}
				int index = 0;
				while (index < names.Length)
				{
					string name = names[index];
					string value = "";
					if (index > 0)
					{
						BufferWriter.s<TextWriter>(c, ',', 182, 226);
					}
					int attrCount = item.GetAttrCount(name);
					// Repeated attributes are written under keys built from the name, "#" and a
					// 1-based index. A name with two values therefore yields pairs for indices 1
					// and 2, separated by commas.
					if (attrCount > 1)
					{
						for (int i = 0; i < attrCount; i++)
						{
							if (i > 0)
							{
								BufferWriter.s<TextWriter>(c, ',', 684, 760);
							}
							string key = (string)MessageFormatter2.r<object, object, object>(name, "#", i + 1, '\u03AE', '\u03A7');
							value = item.GetAttr(key);
							WritePair(c, key, value);
						}
					}
					else
					{
						value = item.GetAttr(name);
						WritePair(c, name, value);
					}
					index++;
				}
				c.Write("}");
			}
			catch (Exception)
			{
				// Any failure while writing becomes a mirorel:write error.
				throw new MIRORELException("mirorel:write", "Unable to write to file.");
			}
		}

		/// <summary>
		/// Writes "key":"value" with both sides escaped. Values are always quoted strings, and a
		/// null value is written as "".
		/// </summary>
		private static void WritePair(StreamWriter c, string d, string f)
		{
			BufferWriter.s<TextWriter>(c, '"', 269, 345);
			StreamAdapter.WriteText<TextWriter, string>(c, EscapeJson(d), '\u008C', 165);
			BufferWriter.s<TextWriter>(c, '"', 466, 390);
			StreamAdapter.WriteText<TextWriter, string>(c, ":", '\u0156', 383);
			c.Write('"');
			c.Write(EscapeJson(f));
			c.Write('"');
		}

		/// <summary>
		/// Copies runs of ordinary characters in bulk and escapes the rest. The builder is created
		/// only at the first special character. Input with no special characters is returned
		/// unchanged, and null or empty input gives an empty string.
		/// </summary>
		private static string EscapeJson(string c)
		{
			if (c == null || MelmeTro.unauth_rst.StringsEqual<string, string>(c, "", 365, 272))
			{
				return EmptyString;
			}
			TextBuilder builder = null;
			int start = 0;
			int run = 0;
			for (int i = 0; i < ValueHelper.MeasureStringLength<string>(c, 99, 118); i++)
			{
				char ch = ColumnVisitor.ReadCharAt<string>(c, i, '\u0307', '\u0368');
				bool plain;
				switch (ch)
				{
				case '\r':
				case '\t':
				case '"':
				case '\'':
				case '<':
				case '>':
				case '\\':
				case '\n':
				case '\b':
				case '\f':
					plain = false;
					break;
				default:
					// Any other character below space is also special, and it gets a Unicode
					// escape in the second switch.
					plain = ch >= ' ';
					break;
				}
				if (!plain)
				{
					if (builder == null)
					{
						builder = new TextBuilder();
					}
					// Flushes the ordinary characters seen since the last special one, before the
					// special one's escape is written.
					if (run > 0)
					{
						builder.AppendCharsRange(CharArrays.i<string>(c, '\u0329', '\u0344'), start, run);
					}
					start = i + 1;
					run = 0;
				}
				switch (ch)
				{
				case '\b':
					builder.Append("\\b");
					break;
				case '\t':
					builder.Append("\\t");
					break;
				case '\n':
					builder.Append("\\n");
					break;
				case '\f':
					builder.Append("\\f");
					break;
				case '\r':
					builder.Append("\\r");
					break;
				case '"':
					builder.Append("\\");
					builder.Append('"');
					break;
				case '\'':
				case '<':
				case '>':
					AppendUnicodeEscape(builder, ch);
					break;
				case '\\':
					builder.Append("\\\\");
					break;
				default:
					if (ch < ' ')
					{
						AppendUnicodeEscape(builder, ch);
					}
					else
					{
						run++;
					}
					break;
				}
			}
			if (builder == null)
			{
				return c;
			}
			// Flushes the ordinary characters that follow the last special one.
			if (run > 0)
			{
				builder.AppendCharsRange(c.ToCharArray(), start, run);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Expects a quoted token and drops its first and last characters. A backslash pair yields
		/// one backslash; an unknown escape throws mirorel:read.
		/// </summary>
		private static string UnescapeJson(string c)
		{
			TextBuilder builder = new TextBuilder();
			c = ByteConverter.Substring(c, 1, ValueHelper.MeasureStringLength<string>(c, 12, 25) - 1);
			bool escaped = false;
			for (int num = 0; num < c.Length; num++)
			{
				char ch = ColumnVisitor.ReadCharAt<string>(c, num, '\u0236', '\u0259');
				// A backslash at the very end is dropped, because escaped stays set and nothing
				// follows to complete it.
				if (ch == '\\')
				{
					if (escaped)
					{
						builder.Append("\\");
						escaped = false;
					}
					else
					{
						escaped = true;
					}
				}
				else if (escaped)
				{
					if (ch == '"' || ch == '\'' || ch == '/')
					{
						builder.Append(ch);
					}
					else if (ch == 'b')
					{
						builder.Append('\b');
					}
					else if (ch == 'f')
					{
						builder.Append('\f');
					}
					else if (ch == 'n')
					{
						builder.Append('\n');
					}
					else if (ch == 'r')
					{
						builder.Append('\r');
					}
					else if (ch == 't')
					{
						builder.Append('\t');
					}
					else if (ch == 'u' && num + 4 < ValueHelper.MeasureStringLength<string>(c, 147, 134))
					{
						string hex = ByteConverter.Substring(c, num + 1, num + 5);
						builder.Append((char)MelmeTro.AppOps.WebEnd.ParseInt<IFormatProvider, string>(hex, System.Globalization.NumberStyles.HexNumber, RsaEncryptedKey.s(892, '\u034A'), 894, 819));
						num += 4;
					}
					else
					{
						throw new MIRORELException("mirorel:read", "Bad escape character.");
					}
					escaped = false;
				}
				else
				{
					builder.Append(ch);
				}
			}
			return builder.ToString();
		}

		private static void AppendUnicodeEscape(TextBuilder c, char d)
		{
			c.Append("\\u");
			c.Append(CharBuilder2.Format<string>("{0:x4}", new object[1]
			{
				(int)d
			}, '\u0269', '\u024E'));
		}

		/// <summary>
		/// Reader text callback: appends to the current value buffer and records any exception in
		/// state.q instead of throwing.
		/// </summary>
		public void AppendText(string c)
		{
			try
			{
				this.state.A.Append(c);
			}
			catch (Exception ex)
			{
				this.state.q = ex;
			}
		}

		/// <summary>
		/// If the GetPathPart part of c equals JsonTag, the current item is pushed. Otherwise the
		/// buffer is unescaped and stored as the output attribute named c, so the buffer must hold
		/// a quoted token.
		/// </summary>
		public void ProcessText(string c)
		{
			object context = GetContext();
			try
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(c, 614, 593), JsonTag, 378, 263))
				{
					((MIRORELContext)context).PushItem();
				}
				else
				{
					((MIRORELContext)context).SetOutput(c, UnescapeJson(ValueHelper2.ConvertToString<object>(this.state.A, '\u0189', 426)));
				}
			}
			catch (Exception ex)
			{
				this.state.q = ex;
			}
		}

		/// <summary>
		/// Records a mirorel:read error whose message is built from c, ":" and d. ReadFrom rethrows
		/// its message after parsing.
		/// </summary>
		public void Fail(int c, string d)
		{
			this.state.q = new MIRORELException("mirorel:read", (string)MessageFormatter2.r<object, object, object>(c, ":", d, '\u019D', '\u0194'));
		}

		public void IgnoreText(string c)
		{
		}

		/// <summary>
		/// Starts a fresh value buffer first. A "StartTag" part clears every attribute of the
		/// output item. Exceptions here are discarded rather than stored in state.q.
		/// </summary>
		public void StartElement(string c)
		{
			object context = GetContext();
			this.state.A = new TextBuilder();
			try
			{
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(c, 100, 83), "StartTag", 959, 962))
				{
					((MIRORELContext)context).GetOutputItem().ClearAttrs("*");
				}
			}
			catch (Exception)
			{
			}
		}

		public JsonConverter()
		{
			this.state.q = null;
		}
	}
}
