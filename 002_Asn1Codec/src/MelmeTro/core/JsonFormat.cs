/*
 * Reads and writes feed items as flat JSON objects of string pairs. Read loads the whole stream
 * into memory and hands it to JsonParser, which calls back OnStart, OnText, OnEnd and OnError on
 * this instance. Those callbacks store values in the FeedContext and record any failure in the
 * error field, which Read throws once parsing ends. Write emits the current item's names and
 * values as one object, and Escape and Unescape convert between stored text and JSON string
 * literals.
 */
using System;
using System.Globalization;
using System.IO;

namespace MelmeTro.Core
{
	internal sealed class JsonFormat : DataFormat, IJsonHandler
	{
		/// <summary>
		/// Collects character data between OnStart and OnEnd; OnStart replaces it, so each stored
		/// value holds only its own text.
		/// </summary>
		private TextBuffer text;
		/// <summary>
		/// Holds the last failure seen in a parser callback; the callbacks catch their own
		/// exceptions, so Read checks this after Parse returns.
		/// </summary>
		private Exception error = null;
		private static string RootName = "json";
		private static string EmptyText = "";

		public override void Clear()
		{
			error = null;
			text = new TextBuffer();
		}

		public override void Read(StreamReader reader)
		{
			Reset();
			JsonParser parser = new JsonParser(this, new object());

			parser.SetValidate(false);
			parser.SetBuffered(false);

			char[] chunk = new char[1024];
			TextBuffer content = new TextBuffer();
			int count = 0;

			try
			{
				while ( (count = reader.Read(chunk, 0, 1024)) > 0 )
				{
					content.Append(chunk, 0, count);
				}
			}
			catch ( Exception )
			{
				throw new OpException("mirorel:read", "Unable to read from the file.");
			}

			parser.Parse(content.ToString());

			if ( error != null )
			{
				throw new OpException("mirorel:read", error.Message);
			}
		}

		public override void Write(StreamWriter writer)
		{
			Reset();
			FeedItem item = Context().CurrentItem();

			try
			{
				writer.Write("{");
				string prefix = item.Get("prefix");
				string[] names = new string[0];

				if ( prefix != null && prefix != "" )
				{
					// A bare prefix such as rss becomes rss:* before being passed to GetNames.
					if ( prefix.IndexOf(':') == -1 )
					{
						prefix = prefix + ":*";
					}

					names = item.GetNames(prefix);
				}
				else
				{
					names = item.GetNames();
				}

				for ( int index = 0; index < names.Length; index++ )
				{
					string name = names[index];

					if ( index > 0 )
					{
						writer.Write(',');
					}

					int count = item.Count(name);

					// Repeated names are written as separate pairs keyed name#1 to name#n.
					if ( count > 1 )
					{
						for ( int position = 0; position < count; position++ )
						{
							if ( position > 0 )
							{
								writer.Write(',');
							}

							string key = String.Concat(name, "#", position + 1);
							WritePair(writer, key, item.Get(key));
						}
					}
					else
					{
						WritePair(writer, name, item.Get(name));
					}
				}

				writer.Write("}");
			}
			catch ( Exception )
			{
				throw new OpException("mirorel:write", "Unable to write to file.");
			}
		}

		private static void WritePair(StreamWriter writer, string name, string value)
		{
			writer.Write('"');
			writer.Write(Escape(name));
			writer.Write('"');
			writer.Write(":");
			writer.Write('"');
			writer.Write(Escape(value));
			writer.Write('"');
		}

		private static string Escape(string value)
		{
			TextBuffer builder = null;

			if ( value == null || value == "" )
			{
				return EmptyText;
			}

			int start = 0;
			int length = 0;

			for ( int index = 0; index < value.Length; index++ )
			{
				char ch = value[index];

				// A character that needs escaping ends the current plain run: the pending run is
				// copied first, then the escape is appended and a new run starts after this
				// character.
				bool plain = ch != '\r' && ch != '\t' && ch != '"' && ch != '\'' && ch != '<' && ch != '>' && ch != '\\' && ch != '\n' &&
							 ch != '\b' && ch != '\f' && ch >= ' ';

				if ( !plain )
				{
					if ( builder == null )
					{
						builder = new TextBuffer();
					}

					if ( length > 0 )
					{
						builder.Append(value.ToCharArray(), start, length);
					}

					start = index + 1;
					length = 0;
				}

				switch ( ch )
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
						AppendUnicode(builder, ch);
						break;
					case '\\':
						builder.Append("\\\\");
						break;
					default:
						if ( ch < ' ' )
						{
							AppendUnicode(builder, ch);
						}
						else
						{
							length++;
						}

						break;
				}
			}

			// No character needed escaping, so the original string is returned without copying.
			if ( builder == null )
			{
				return value;
			}

			if ( length > 0 )
			{
				builder.Append(value.ToCharArray(), start, length);
			}

			return builder.ToString();
		}

		private static string Unescape(string value)
		{
			TextBuffer builder = new TextBuffer();
			// Strips the first and last characters, expected to be the quotes around the literal.
			value = value.Substring(1, value.Length - 2);
			bool escaped = false;

			for ( int index = 0; index < value.Length; index++ )
			{
				char ch = value[index];

				if ( ch == '\\' )
				{
					if ( escaped )
					{
						builder.Append("\\");
						escaped = false;
					}
					else
					{
						escaped = true;
					}
				}
				else if ( escaped )
				{
					if ( ch == '"' || ch == '\'' || ch == '/' )
					{
						builder.Append(ch);
					}
					else if ( ch == 'b' )
					{
						builder.Append('\b');
					}
					else if ( ch == 'f' )
					{
						builder.Append('\f');
					}
					else if ( ch == 'n' )
					{
						builder.Append('\n');
					}
					else if ( ch == 'r' )
					{
						builder.Append('\r');
					}
					else if ( ch == 't' )
					{
						builder.Append('\t');
					}
					else if ( ch == 'u' && index + 4 < value.Length )
					{
						string hex = value.Substring(index + 1, 4);
						builder.Append((char)int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture));
						index += 4;
					}
					else
					{
						throw new OpException("mirorel:read", "Bad escape character.");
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

		private static void AppendUnicode(TextBuffer builder, char ch)
		{
			builder.Append("\\u");
			builder.Append(String.Format("{0:x4}", new object[] { (int)ch }));
		}

		public void OnText(string data)
		{
			try
			{
				text.Append(data);
			}
			catch ( Exception e )
			{
				error = e;
			}
		}

		public void OnEnd(string name)
		{
			FeedContext context = Context();

			try
			{
				// Closing the root object ends the current item; closing any other name stores its
				// unescaped text under that name.
				if ( String.Equals(name, RootName, StringComparison.OrdinalIgnoreCase) )
				{
					context.EndItem();
				}
				else
				{
					context.SetValue(name, Unescape(text.ToString()));
				}
			}
			catch ( Exception e )
			{
				error = e;
			}
		}

		public void OnError(int code, string message)
		{
			// Only the last reported error is kept, with the code and message joined as
			// code:message.
			error = new OpException("mirorel:read", String.Concat(code, ":", message));
		}

		public void OnComment(string data)
		{
		}

		public void OnStart(string name)
		{
			FeedContext context = Context();
			text = new TextBuffer();

			try
			{
				// A start named StartTag selects all head entries; failures here are ignored.
				if ( String.Equals(name, "StartTag", StringComparison.OrdinalIgnoreCase) )
				{
					context.Head().Select("*");
				}
			}
			catch ( Exception )
			{
			}
		}
	}
}
