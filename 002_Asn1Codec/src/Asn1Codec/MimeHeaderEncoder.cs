#pragma warning disable CS0108
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Encodes and decodes header text according to RFC 2047 encoded words.
	/// </summary>
	internal sealed partial class MimeHeaderEncoder : BufferHelper
	{
		/// <summary>
		/// Charsets that every encoder starts from; only ASCII text and text without a charset are
		/// listed here.
		/// </summary>
		private static EntryList defaultCharsets;
		private EntryList charsets;
		private FtpSession.ScratchHolder charsetHolder;
		private int EncodingMode;
		private string ValueCharset;
		private const string JisCharset = "ISO-2022-JP";

		static MimeHeaderEncoder()
		{
			defaultCharsets = new EntryList();
			defaultCharsets.AddItem("");
			defaultCharsets.AddItem("US-ASCII");
		}

		/// <summary>
		/// Creates an encoder/decoder; when detectMode is set, the mode is chosen from the default encoding.
		/// </summary>
		/// <param name="detectMode"></param>
		public MimeHeaderEncoder(bool detectMode)
		{
			this.charsetHolder = new FtpSession.ScratchHolder();
			this.charsets = new EntryList();
			if (detectMode)
			{
				// Code page 932 selects the Japanese preset; every other default encoding gets
				// mode 0.
				var isShiftJis = (PemEncodingHelper.GetDefaultEncoding().CodePage == 932);
				if (isShiftJis) SetMode(1);
				else SetMode(0);
			}
		}

		/// <summary>
		/// Creates an encoder/decoder whose mode is chosen from the default encoding.
		/// </summary>
		public MimeHeaderEncoder() : this(true)
		{
		}

		/// <summary>
		/// Sets the charset mode.
		/// </summary>
		/// <param name="mode">
		///		0 = no preset charsets.
		///		1 = Japanese charset preset.
		/// </param>
		internal void SetMode(int mode)
		{
			// Any mode outside 0..1 falls back to 0, so Reset always restores one of the two
			// presets.
			this.EncodingMode = ((mode >= 0 && mode < 2) ? mode : 0);

			// A fresh list is built each time, so charsets from the previous mode never carry
			// over.
			this.charsets = new EntryList();
			switch (this.EncodingMode)
			{
				case 0:
					// In mode 0 a null value charset makes DecodeBytes and BytesToText use the
					// default encoding.
					this.ValueCharset = null;
					this.charsetHolder.Payload = null;
					this.charsets.AddItem("");
					this.charsets.AddItem("US-ASCII");
					break;

				case 1:
					this.charsetHolder.Payload = JisCharset;
					this.ValueCharset = "";
					this.charsets.AddItem("");
					this.charsets.AddItem("US-ASCII");
					this.charsets.AddItem(JisCharset);
					break;
			}
		}

		/// <summary>
		/// Returns the current charset mode.
		/// </summary>
		internal int GetMode()
		{
			return this.EncodingMode;
		}

		/// <summary>
		/// Restores the charsets of the current mode.
		/// </summary>
		internal void Reset()
		{
			SetMode(this.EncodingMode);
		}

		/// <summary>
		/// Returns the value charset and the encoding charset joined by "/".
		/// </summary>
		internal string BuildHeaderValue()
		{
			// With value "A" and encoding charset "B" this gives "A/B"; when both are equal only
			// "A" is returned.
			string s = (this.ValueCharset == null) ? string.Empty : this.ValueCharset;
			if ((this.charsetHolder.Payload != null) && (this.charsetHolder.Payload.Length > 0) &&
				(s != this.charsetHolder.Payload))
			{
				if (s.Length > 0)
				{
					s = s + "/";
				}
				s = s + this.charsetHolder.Payload;
			}
			return s;
		}

		/// <summary>
		/// Splits a value of the form "valueCharset/encodingCharset".
		/// </summary>
		internal void ParseValue(string value)
		{
			if (value == null)
			{
				value = "";
			}
			int pos = value.IndexOf("/", StringComparison.Ordinal);
			// Without a "/" the whole value becomes both charsets, so "X" sets value and encoding
			// charset to "X".
			this.ValueCharset = (pos == -1) ? value : BufferHelper.Substring(value, 0, pos);
			this.charsetHolder.Payload = (pos == -1) ? value : BufferHelper.Substring2(value, pos + 1);
		}

		internal string GetValue()
		{
			return (this.ValueCharset == null) ? "" : this.ValueCharset;
		}

		internal void SetValue(string value)
		{
			this.ValueCharset = value;
		}

		internal void SetCharset(string charset)
		{
			this.charsetHolder.Payload = (charset == null) ? "" : charset;
		}

		internal string GetCharset()
		{
			return (this.charsetHolder.Payload == null) ? "" : this.charsetHolder.Payload;
		}

		/// <summary>
		/// Returns "UTF-8" for characters outside the 7-bit range, otherwise an empty string.
		/// </summary>
		private static string GetCharsetFor(char c)
		{
			// 65408 is 0xFF80, so the mask is zero only for code points 0..127.
			return (c & 65408) == 0 ? "" : "UTF-8";
		}

		/// <summary>
		/// Encodes the given text without a preset charset.
		/// </summary>
		/// <param name="text">The text to encode.</param>
		/// <param name="maxBufferSize">The maximum line length.</param>
		internal string EncodeText(string text, int maxBufferSize)
		{
			return EncodeHeaderLine("", text, maxBufferSize, "");
		}

		/// <summary>
		/// Encodes the given text after the given prefix, using the encoding charset.
		/// </summary>
		/// <param name="prefix">The text written unchanged before the encoded text.</param>
		/// <param name="text">The text to encode.</param>
		/// <param name="maxBufferSize">The maximum line length.</param>
		internal string EncodeWithCharset(string prefix, string text, int maxBufferSize)
		{
			return EncodeHeaderLine(prefix, text, maxBufferSize,
				((this.charsetHolder.Payload == null) ? "" : this.charsetHolder.Payload));
		}

		/// <summary>
		/// Appends bytes to the output and folds the line at the last blank when it gets too long.
		/// </summary>
		/// <returns>The length of the current line.</returns>
		private static int AppendWrapped(ByteBuilder outStreamer, byte[] bytes, int nr, int maxBufferSize)
		{
			outStreamer.Append(bytes);
			nr += bytes.Length;

			// If bytes cross a break point then it is necessary to look
			// for a space to break at near the line break.
			if (nr > maxBufferSize)
			{
				// The fold point is the last space or tab anywhere in the buffer, which may sit
				// before the bytes just appended.
				int pos = Math.Max(outStreamer.FindLast(Defaults.SpaceBytes), outStreamer.FindLast(Defaults.TabBytes));
				// Walks back over the blanks before the fold point; if they follow a CR or LF the
				// line was already broken and no second break is added.
				for (int j = (pos - 1); j > 0; --j)
				{
					byte b = outStreamer.ByteAt(j);
					// A line break right before the blanks: nothing to fold.
					if ((b == '\r') || (b == '\n'))
					{
						return nr;
					}
					if ((b != '\t') && (b != ' '))
					{
						break;
					}
				}

				// The blank moves to the start of the new line, so the folded line begins with
				// whitespace as header continuation requires.
				byte[] temp = outStreamer.SliceFrom(pos);
				outStreamer.RemoveFrom(pos).Append(Defaults.CrLfBytes).Append(temp);

				// The new line length counts only the bytes moved after the inserted CRLF.
				nr = temp.Length;
			}

			return nr;
		}

		private static void AppendEncodedWord(ByteBuilder outStreamer, string s, string byteTableName, string inByteTableName, int maxBufferSize)
		{
			// FindLast returns -1 when no CRLF exists, giving 1, which is reset to 0 so the whole
			// buffer counts as the current line.
			int len = outStreamer.FindLast(Defaults.CrLfBytes) + 2/*2 = length of [\r\n]*/;
			if (len == 1) len = 0;

			int length = outStreamer.GetLength() - len;

			if (byteTableName == "" || byteTableName == "US-ASCII")
			{
				TextBuilder2 textBuilder = new TextBuilder2();
				for (int i = 0; i < s.Length; i++)
				{
					char c = s[i];

					// Plain words are flushed at each blank so AppendWrapped can fold between
					// words; the blank itself starts the next word.
					if ((c == ' ') || (c == '\t') || (c == '\r') || (c == '\n'))
					{
						length = AppendWrapped(outStreamer, BufferHelper.ToAsciiBytes(textBuilder.ToText()), length, maxBufferSize);
						textBuilder = new TextBuilder2(c + "");
					}
					else
					{
						textBuilder.Append(c);
					}
				}
				AppendWrapped(outStreamer, BufferHelper.ToAsciiBytes(textBuilder.ToText()), length, maxBufferSize);
			}
			else
			{
				// out = "=?" + byteTableName + "?B?" + base64 + "?="
				ByteBuilder temp = new ByteBuilder();

				TextCodec2 base64Encoder = new TextCodec2(null, new object());
				base64Encoder.SetProgressState(1);
				base64Encoder.SetBase64LineBreak(false); //do not insert any line breaks.

				int i = 0;
				// After plain text a leading blank is written as plain text; after another encoded
				// word a space is put before the next word instead.
				if (inByteTableName == "")
				{
					char c = s[i];
					if ((c == ' ') || (c == '\t'))
					{
						i++;
						length = AppendWrapped(outStreamer, new byte[] { (byte)c }, length, maxBufferSize);
					}
				}
				else
				{
					temp.Assign(Defaults.SpaceBytes);
				}

				byte[] tmp7 = BufferHelper.ToAsciiBytes("=?" + byteTableName + "?B?");
				byte[] tmp8 = BufferHelper.ToAsciiBytes("?=");

				int adjustment = tmp7.Length + tmp8.Length;
				// Turns the line limit into raw bytes per line: 4 is subtracted and the
				// "=?charset?B?" and "?=" markers are removed, then 3/4 for base64 growth. For
				// "UTF-8" and 76: (76-4-12-2)*3/4 = 43.
				maxBufferSize = (maxBufferSize - 4 - adjustment) * 3 / 4;

				while (i < s.Length)
				{
					try
					{
						int tmp9 = maxBufferSize - length;
						// If fewer than 16 bytes fit on the current line, the room is measured
						// from the last blank instead.
						if (tmp9 < 16)
						{
							int pos = Math.Max(outStreamer.FindLast(Defaults.SpaceBytes), outStreamer.FindLast(Defaults.TabBytes));
							tmp9 = maxBufferSize - (outStreamer.GetLength() - pos);
						}

						if (tmp9 < 16)
						{
							// Still too tight: a full line less one is used, so each chunk carries
							// at least some text.
							tmp9 = maxBufferSize - 1;
						}

						// Characters per chunk are halved again because a character may need more
						// than one byte. Two characters are taken off unless the rest of the text
						// fits.
						int num9 = (i + tmp9 * 3 / 4 / 2);

						if (num9 > s.Length)
						{
							num9 = s.Length;
						}
						else
						{
							num9 -= 2;
						}

						base64Encoder.SetInputBytes(PemEncodingHelper.EncodeWithCharset(BufferHelper.Substring(s, i, num9), byteTableName));
						base64Encoder.Decode();

						byte[] base64 = base64Encoder.GetOutputBytes();

						temp.AppendSegment(tmp7, 0, tmp7.Length);
						temp.AppendSegment(base64, 0, base64.Length);
						temp.AppendSegment(tmp8, 0, tmp8.Length);

						//Do not finish with a new line
						if (num9 < s.Length)
						{
							// Each encoded word except the last ends with CRLF, and the next word
							// starts with a space, giving a folded continuation line.
							temp.AppendSegment(Defaults.CrLfBytes, 0, Defaults.CrLfBytes.Length);
						}

						length = AppendWrapped(outStreamer, temp.ToArray(), length, maxBufferSize);

						i = num9;
						temp.Assign(Defaults.SpaceBytes);
					}
					catch (Exception)
					{
						// An encoding failure stops this word and leaves the text written so far.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Encodes a Unicode string into RFC 2047 encoded words where needed and folds long lines.
		/// </summary>
		/// <param name="prefix">Text written unchanged before the encoded text.</param>
		/// <param name="text">The string to be encoded.</param>
		/// <param name="maxBufferSize">The maximum line length.</param>
		/// <param name="byteTableName">The charset for non-ASCII words; empty to choose per character.</param>
		/// <returns>The encoded text.</returns>
		public static string EncodeHeaderLine(string prefix, string text, int maxBufferSize, string byteTableName)
		{
			ByteBuilder outTemp = new ByteBuilder();
			outTemp.AppendText(prefix);

			string word = ""; // text collected for the current charset
			string subWord = ""; // the word being read
			string encoding2 = "";
			string wordCharset = "";
			string previousCharset = "";
			string encodingSchema;

			int count = 0;

			while (count < text.Length)
			{
				char c = text[count];
				// Line breaks in the input are treated as spaces, so the output never keeps the
				// caller's own breaks.
				if ((c == '\r') || (c == '\n'))
				{
					c = ' ';
				}

				if ((c == ' ') || (c == '\t'))
				{
					word = word + subWord;

					subWord = c + "";
					encoding2 = "";
				}
				else
				{
					if (c == '"')
					{
						// A quote that is not escaped with a backslash ends the current word and
						// is written as plain text, so quoted strings keep their quotes outside
						// any encoded word.
						if (!subWord.EndsWith("\\", StringComparison.Ordinal))
						{
							word = word + subWord;
							if (word.Length > 0)
							{
								AppendEncodedWord(outTemp, word, wordCharset, previousCharset, maxBufferSize);
							}

							word = "";
							AppendEncodedWord(outTemp, "\"", "", wordCharset, maxBufferSize);
							previousCharset = "";
							wordCharset = "";
							encoding2 = "";
							subWord = "";
						}
						else
						{//token = \"
							subWord = subWord + c;
						}
					}
					else
					{
						// Starts a new encoded word only when the charset changes; runs of
						// same-charset words are merged into one.
						encodingSchema = GetCharsetFor(c);
						if (encodingSchema != encoding2)
						{
							if (encodingSchema == wordCharset)
							{
								encoding2 = encodingSchema;
							}
							else if (wordCharset != byteTableName && !string.IsNullOrEmpty(byteTableName))
							{
								if (word.Length > 0)
								{
									AppendEncodedWord(outTemp, word, wordCharset, previousCharset, maxBufferSize);
								}

								word = "";
								previousCharset = wordCharset;
								wordCharset = byteTableName;
								encoding2 = byteTableName;
							}
							else if (encodingSchema != "" && string.IsNullOrEmpty(byteTableName))
							{
								if (word.Length > 0)
								{
									AppendEncodedWord(outTemp, word, wordCharset, previousCharset, maxBufferSize);
								}

								word = "";
								previousCharset = wordCharset;
								wordCharset = encodingSchema;
								encoding2 = encodingSchema;
							}
						}

						subWord = subWord + c;
					}
				}
				count++;
			}

			word += subWord;

			// Always called, even with an empty word, so the last collected text is never dropped.
			AppendEncodedWord(outTemp, word, wordCharset, previousCharset, maxBufferSize);

			return BufferHelper.AsciiToString(outTemp.ToArray());
		}

		/// <summary>
		/// Decodes a string of text according to RFC 2047 semantics.
		/// </summary>
		/// <param name="value">A string containing encoded words.</param>
		/// <returns>The decoded string.</returns>
		internal string DecodeHeader(string value)
		{
			return DecodeEncodedWords(value);
		}

		/// <summary>
		/// Decodes a string according to RFC 2047 semantics.
		/// </summary>
		/// <param name="value">
		/// A string with non-ASCII characters encoded according to RFC 2047 semantics.
		/// </param>
		/// <returns>
		/// The decoded string.
		/// </returns>
		public static string DecodeEncodedWords(string value)
		{
			string decodedStr = "";
			int end = 0;
			TextCodec2 base64Decoder = new TextCodec2(null, new object());

			while (true)
			{
				// Any encoded word starts with "=?" and ends with "?=".
				int begin = value.IndexOf("=?", end, StringComparison.Ordinal);
				if (begin == -1)
				{
					break;
				}
				begin += ("=?").Length;
				// Without a closing "?=" the rest of the input is copied unchanged.
				int fragmentEnd = value.IndexOf("?=", begin, StringComparison.Ordinal);
				if (fragmentEnd == -1)
				{
					break;
				}

				// Whitespace between two encoded words is ignored.
				string plainText = BufferHelper.Substring(value, end, begin - 2);
				// Text between encoded words is trimmed once output exists, so the blanks between
				// two adjacent encoded words are dropped.
				decodedStr = decodedStr + ((decodedStr.Length > 0) ? plainText.Trim() : plainText);

				// out = "=?" + charset + "?" + encoding + "?" + encodedText + "?="

				// Get charset
				int charsetEnd = value.IndexOf("?", begin, StringComparison.Ordinal);
				if (charsetEnd == -1)
				{
					break;
				}
				string charset = BufferHelper.Substring(value, begin, charsetEnd);

				// Get encoding schema character (Q => QUOTED-PRINTABLE / B = BASE64)
				charsetEnd++;
				int encodingHeader = value.IndexOf("?", charsetEnd, StringComparison.Ordinal);
				if (encodingHeader == -1)
				{
					// A malformed word is backed up to its "=?", so it is copied as plain text
					// after the loop.
					end = begin - 2;
					break;
				}
				string encoding = BufferHelper.Substring(value, charsetEnd, encodingHeader);

				// Text start
				encodingHeader++;
				end = value.IndexOf("?=", encodingHeader, StringComparison.Ordinal);
				if (end == -1)
				{
					end = begin - 2;
					break;
				}
				string encodedText = BufferHelper.Substring(value, encodingHeader, end);

				try
				{
					// Select the transfer encoding scheme.
					int encodingp = ByteConverter.EqualsOrdinalIgnoreCase(encoding, "b") ? 1 : 2;
					if (encodingp == 2) encodedText = encodedText.Replace('_', ' ');

					base64Decoder.SetOutputBytes(BufferHelper.ToAsciiBytes(encodedText));
					base64Decoder.SetProgressState(encodingp);
					base64Decoder.RunOperation(1);

					decodedStr = decodedStr + PemEncodingHelper.DecodeWithCharsetStrict(base64Decoder.GetInputBytes(), charset);
				}
				catch (Exception)
				{
				}

				// Skip the "?=" and one following space.
				end = end + 2;
				if (value.IndexOf(" ", end, StringComparison.Ordinal) == end)
				{
					end = end + 1;
				}
			}
			decodedStr += BufferHelper.Substring2(value, end);

			string cleanBuf = "";
			int beginEnd = 0;
			// Decode escaped Japanese character sequences.
			while (true)
			{
				// Only "ESC $ @" is searched first; "ESC $ B" is tried only when no "ESC $ @"
				// remains.
				int fcbuf = decodedStr.IndexOf("\u001B$@", beginEnd, StringComparison.Ordinal);
				if (fcbuf == -1)
				{
					fcbuf = decodedStr.IndexOf("\u001B$B", beginEnd, StringComparison.Ordinal);
				}
				if (fcbuf == -1)
				{
					break;
				}

				beginEnd = decodedStr.IndexOf("\u001B(B", fcbuf, StringComparison.Ordinal);
				if (beginEnd == -1)
				{
					beginEnd = decodedStr.IndexOf("\u001B(J", fcbuf, StringComparison.Ordinal);
				}
				if (beginEnd == -1)
				{
					break;
				}

				// Include the closing escape sequence.
				beginEnd += ("\u001B(B").Length;
				try
				{
					cleanBuf = cleanBuf + PemEncodingHelper.DecodeWithCharsetStrict(BufferHelper.ToAsciiBytes(BufferHelper.Substring(decodedStr, fcbuf, beginEnd)), JisCharset);
				}
				catch (Exception)
				{
				}
			}

			// Escaped runs are decoded into cleanBuf. Text before the first run and text between
			// runs is not copied; only the text after the last run is appended.
			if (beginEnd >= 0 && beginEnd < decodedStr.Length)
			{
				cleanBuf = cleanBuf + BufferHelper.Substring2(decodedStr, beginEnd);
			}

			return cleanBuf.Trim();
		}

		/// <summary>
		/// Converts a portion of a byte array to text using the value charset, or the default encoding if none is set.
		/// </summary>
		/// <param name="sourceArray">The bytes to convert.</param>
		/// <param name="offset">The offset of the first byte.</param>
		/// <param name="length">The number of bytes.</param>
		internal string DecodeBytes(byte[] sourceArray, int offset, int length)
		{
			return (this.ValueCharset != null && (this.ValueCharset.Length > 0)) ?
				PemEncodingHelper.DecodeRangeWithCharset(sourceArray, offset, length, this.ValueCharset) :
				PemEncodingHelper.DecodeRangeDefault(sourceArray, offset, length);
		}

		/// <summary>
		/// Converts bytes to text using the value charset, or the default encoding if none is set.
		/// </summary>
		/// <param name="sourceArray">The bytes to convert.</param>
		internal string BytesToText(byte[] sourceArray)
		{
			return (this.ValueCharset != null && (this.ValueCharset.Length > 0)) ?
				PemEncodingHelper.DecodeWithCharsetStrict(sourceArray, this.ValueCharset) :
				PemEncodingHelper.DecodeDefault(sourceArray);
		}

		/// <summary>
		/// Converts text to bytes using the encoding charset, or the default encoding if none is set.
		/// </summary>
		internal byte[] TextToBytes(string text)
		{
			return (this.charsetHolder.Payload != null && (this.charsetHolder.Payload.Length > 0)) ? PemEncodingHelper.EncodeWithCharset(text, this.charsetHolder.Payload) : PemEncodingHelper.EncodeDefault(text);
		}

		/// <summary>
		/// Extracts the name of the charset from the value of the Content-Type header (RFC 1341).
		/// </summary>
		/// <param name="contentType">The value of the Content-Type header.</param>
		internal void ParseCharsetHeader(string contentType)
		{
			// A null value charset stops parsing, so in mode 0 the Content-Type charset is never
			// picked up.
			if (this.ValueCharset == null)
			{
				return;
			}

			// Matching is case-insensitive, but the first "charset" anywhere counts, even inside
			// another parameter.
			int startIndex = contentType.ToLower().IndexOf("charset", StringComparison.Ordinal);
			if (startIndex == -1)
			{
				return;
			}

			startIndex = contentType.IndexOf("=", startIndex, StringComparison.Ordinal);
			if (startIndex == -1)
			{
				return;
			}

			int valueStart = startIndex + 1;
			int valueEnd = contentType.IndexOf(";", valueStart, StringComparison.Ordinal);
			this.ValueCharset = (valueEnd == -1) ? BufferHelper.Substring2(contentType, valueStart) : BufferHelper.Substring(contentType, valueStart, valueEnd);
			this.ValueCharset = this.ValueCharset.Trim();

			// remove " or ' symbols.
			if (this.ValueCharset.StartsWith("\"", StringComparison.Ordinal) || this.ValueCharset.StartsWith("'", StringComparison.Ordinal))
				this.ValueCharset = BufferHelper.Substring2(this.ValueCharset, 1);

			if (this.ValueCharset.EndsWith("\"", StringComparison.Ordinal) || this.ValueCharset.EndsWith("'", StringComparison.Ordinal))
				this.ValueCharset = BufferHelper.Substring(this.ValueCharset, 0, this.ValueCharset.Length - 1);

			this.ValueCharset = PemEncodingHelper.ResolveEncodingName(this.ValueCharset);
		}

		/// <summary>
		///   Dot-stuffs the given data. Dot-stuffing is the process by which
		///   lines starting with a full stop are encoded such that they are
		///   not interpreted by a receiving SMTP server as the final dot of
		///   the DATA command.
		/// </summary>
		/// <param name="inStream">The bytes to encode.</param>
		/// <returns>The dot-stuffed bytes.</returns>
		internal static ByteBuilder DotStuff(ByteBuilder inStream)
		{
			int i = 0;
			int j;
			byte[] tmp7 = BufferHelper.ToAsciiBytes(".");
			byte[] tmp8 = BufferHelper.ToAsciiBytes("\n.");
			ByteBuilder outBuffer = new ByteBuilder();

			// A full stop at position 0 has no preceding newline, so it is doubled here and the
			// loop starts after it.
			if (inStream.FindFirst(tmp7) == 0)
			{
				outBuffer.Append(tmp7).Append(tmp7);

				i = 1;
			}

			// Searches for "\n." and writes an extra dot after each one, so a line that began with
			// "." begins with "..". The test is > 0, not >= 0, because position 0 was handled
			// above.
			while ((j = inStream.FindFrom(tmp8, i)) > 0)
			{
				outBuffer.Append(inStream.Slice(i, j)).Append(tmp8).Append(tmp7);

				i = j + tmp8.Length;
			}

			return outBuffer.Append(inStream.Slice(i, inStream.GetLength()));
		}
	}
}
