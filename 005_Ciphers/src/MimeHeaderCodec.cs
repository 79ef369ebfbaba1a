/*
 * Converts header text to and from encoded words of the form "=?charset?B?...?=", and converts
 * between strings and bytes using charsets held on the instance. Instance state is a mode (0 or 1)
 * plus mainType and subType: mainType is the charset for reading bytes, subType the charset for
 * writing them and the default charset for header encoding, and SetMode resets both. DecodeHeader
 * scans text, groups runs by the charset each character needs and hands each run to EncodeWord,
 * which folds lines through AppendWrapped. ParsePositiveIntOrThrow goes the other way, decoding
 * encoded words and then escape-delimited segments with Iso2022JpName.
 */
using System;
using System.Text;
using MelmeTro.FeedOps;
using MelmeTro.BeldeVio;

namespace Ciphers
{
	internal sealed class MimeHeaderCodec : EncodingUtilities
	{
		/// <summary>
		/// Holds "" and "US-ASCII", filled once by the static constructor.
		/// </summary>
		private static ObjectList defaultCharsets;
		/// <summary>
		/// Only 0 or 1 after SetMode, and read back by GetOsMajorVersion.
		/// </summary>
		private int mode;
		private string mainType;
		private string subType;

		static MimeHeaderCodec()
		{
			defaultCharsets = new ObjectList();
			defaultCharsets.AddItem("");
			defaultCharsets.AddItem("US-ASCII");
		}

		/// <summary>
		/// Rebuilt by each SetMode call. With detectMode false the constructor never calls SetMode,
		/// so this list stays empty, mode stays 0 and both types stay null.
		/// </summary>
		private ObjectList charsets = new ObjectList();

		public MimeHeaderCodec(bool detectMode)
		{
			// SetMode(1) is chosen only when the code page reported for the version string is 932,
			// and every other code page gives mode 0.
			if (detectMode)
				if (ObjectIds.GetCodePage<Encoding>(EncodingUtilities.GetDotNetVersionString(), 837, 862) == 932)
				{
					SetMode(1);
				}
				else
				{
					SetMode(0);
				}
		}

		public MimeHeaderCodec() : this(true)
		{
		}

		internal void SetMode(int value)
		{
			// Values outside 0..1 fall back to 0, so SetMode(5) and SetMode(-1) both act as
			// SetMode(0).
			this.mode = value < 0 || value >= 2 ? 0 : value;
			this.charsets = new ObjectList();

			switch (this.mode)
			{
				case 0:
					{
						this.subType = this.mainType = null;

						this.charsets.AddItem("");
						this.charsets.AddItem("US-ASCII");

						break;
					}

				case 1:
					{
						// Mode 1 writes with Iso2022JpName and leaves mainType empty, so
						// GetStringFromBytes and ReadBytesAsString use their default decoding.
						this.subType = Asn1Codec.PemEncodingHelper.Iso2022JpName;
						this.mainType = "";

						this.charsets.AddItem("");
						this.charsets.AddItem("US-ASCII");
						this.charsets.AddItem(Asn1Codec.PemEncodingHelper.Iso2022JpName);
						break;
					}
			}
		}

		internal int GetOsMajorVersion()
		{
			return this.mode;
		}

		internal void Refresh()
		{
			// Reapplies the current mode, which discards types set by ParseType, SetSubType or
			// ParseCharset and rebuilds charsets.
			SetMode(this.mode);
		}

		internal string GetFullType()
		{
			string type = this.mainType == null ? "" : this.mainType;

			// subType is appended only when it is non-empty and differs from the main part: "text"
			// and "plain" give "text/plain", a null mainType with "x" gives "x", and equal parts
			// give the main part alone.
			if (this.subType != null && AtomFeedWriter3.GetStringLength<string>(this.subType, 'Τ', 984) > 0 && !ObjectStack.AreStringsEqual<string, string>(type, this.subType, 157, 227))
			{
				if (AtomFeedWriter3.GetStringLength<string>(type, 'ʕ', 745) > 0)
				{
					type = ListFeeds.ConcatStrings<string, string>(type, "/", 763, 640);
				}
				type = type + this.subType;
			}

			return type;
		}

		internal void ParseType(string value)
		{
			int slash;
			if (value == null)
			{
				value = "";
			}

			// With no slash both parts get the whole value, so "abc" sets both to "abc" while
			// "a/b" gives "a" and "b". A null value is handled as an empty string.
			slash = CatchKeyword.CompareText<string, string>(value, "/", 854, 866);
			this.mainType = slash == -1 ? value : ByteConverter.Substring(value, 0, slash);
			this.subType = slash == -1 ? value : ByteConverter.SubstringFromIndex(value, slash + 1);
		}

		internal string GetMainType()
		{
			string type = this.mainType == null ? "" : this.mainType;

			return type;
		}

		internal void ParseIntOrZero(string value)
		{
			// Stores the value unchanged, null included, and GetMainType maps null to an empty
			// string.
			this.mainType = value;
		}

		internal void SetSubType(string value)
		{
			this.subType = value == null ? "" : value;
		}

		internal string GetSubType()
		{
			string type = this.subType == null ? "" : this.subType;

			return type;
		}

		private static string GetCharsetForChar(char ch)
		{
			// Masking with 65408 keeps every bit above the low seven, so 'A' (65) gives "" and 'é'
			// (233) gives "UTF-8".
			string charset = (ch & 65408) != 0 ? "UTF-8" : "";

			return charset;
		}

		internal string DecodeText(string value, int bufSize)
		{
			// An empty defaultCharset means a run switches charset only when a character needs
			// UTF-8.
			string result = DecodeHeader("", value, bufSize, "");
			return result;
		}

		internal string DecodeWithCharset(string prefix, string value, int bufSize)
		{
			string result = DecodeHeader(prefix, value, bufSize, this.subType == null ? "" : this.subType);
			return result;
		}

		private static int AppendWrapped(ByteBuffer buffer, byte[] bytes, int lineLength, int maxLength)
		{
			buffer.I(bytes);
			lineLength += bytes.Length;

			// Past maxLength the line is split at the later of the last space and the last tab.
			// Walking back over blanks from there, reaching CR or LF means a break already sits
			// there, so the length is returned without a split.
			if (lineLength > maxLength)
			{
				int breakPos = UshortKeyEncryptor.GetLarger(buffer.@as(ProtocolConstants.SpaceBytes), buffer.@as(ProtocolConstants.TabBytes), 945, 955);

				for (int i = breakPos - 1; i > 0; i--)
				{
					byte B = buffer.aH(i);

					if (B == '\n' || B == '\r')
					{
						return lineLength;
					}

					if (B == 9 || B == 32)
					{
						continue;
					}

					break;
				}

				byte[] buf = buffer.ag(breakPos);

				buffer.aa(breakPos).I(ProtocolConstants.CrLfBytes).I(buf);
				// The new line holds only the bytes taken from breakPos, so the running length
				// restarts at their count.
				lineLength = buf.Length;
			}

			return lineLength;
		}

		private static void EncodeWord(ByteBuffer buffer, string text, string charset, string lineStartCharset, int maxLength)
		{
			// A search result of -1 becomes 1 after the +2 and is reset to 0, so num counts from
			// the buffer start when no line break has been written yet.
			int lineBegin = buffer.@as(ProtocolConstants.CrLfBytes) + 2;

			if (lineBegin == 1)
				lineBegin = 0;
			int num = buffer.U() - lineBegin;

			// An empty or US-ASCII charset is written as-is in whitespace-separated pieces. Each
			// whitespace character starts the next piece, so AppendWrapped can break in front of
			// it.
			if (ObjectStack.AreStringsEqual<string, string>(charset, "", 276, 362) || ObjectStack.AreStringsEqual<string, string>(charset, "US-ASCII", 653, 755))
			{
				TextBuilder str = new TextBuilder();
				int pos;
				for (pos = 0; pos < AtomFeedWriter3.GetStringLength<string>(text, 'Ľ', 321); pos++)
				{
					char ch = KeyParser.GetCharAt<string>(text, pos, 366, 'Ũ');
					if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')
					{
						num = AppendWrapped(buffer, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(MIRORELItemSorter.ConvertToString<object>(str, 568, 551)), num, maxLength);
						str = new TextBuilder(Sha256Hash.ConcatPair<object, object>((object)ch, "", '̏', '\u0378'));
					}
					else
					{
						str.AppendChar(ch);
					}
				}

				AppendWrapped(buffer, Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(MIRORELItemSorter.ConvertToString<object>(str, 47, 48)), num, maxLength);
			}
			else
			{
				ByteBuffer iso2022PS = new ByteBuffer();
				Transcoder encoder = new Transcoder(null, new object());
				encoder.Q(1);
				encoder.SetBreakAfterLine(false);

				int escByteCount = 0;

				// When the previous run was plain, one leading space or tab is written raw so the
				// encoded word starts after it.
				if (ObjectStack.AreStringsEqual<string, string>(lineStartCharset, "", 793, 871))
				{
					char ch = KeyParser.GetCharAt<string>(text, escByteCount, 173, '«');
					if (ch == ' ' || ch == '\t')
					{
						escByteCount++;
						num = AppendWrapped(buffer, new byte[] { (byte)ch }, num, maxLength);
					}
				}
				else
				{
					iso2022PS.g(ProtocolConstants.SpaceBytes);
				}

				// textBytes and endBytes frame each encoded word, and the "B" marks the base64
				// form.
				byte[] textBytes = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(Pbkdf2.JoinStrings<string, string, string>("=?", charset, "?B?", 'ē', 'ě'));
				byte[] endBytes = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("?=");

				int textBytesLen = textBytes.Length + endBytes.Length;

				// maxLength changes from a line budget into a raw-byte budget: 4 bytes are
				// reserved, the framing is taken off and 3/4 allows for base64 growth. For "UTF-8"
				// the framing is 10+2 bytes, so 76 becomes (76-4-12)*3/4 = 45.
				maxLength = (maxLength - 4 - textBytesLen) * 3 / 4;

				while (escByteCount < text.Length)
				{
					try
					{
						int capacity = maxLength - num;

						// When fewer than 16 bytes are left, room is measured from the last space
						// or tab instead. If it is still under 16, a full line is assumed.
						if (capacity < 16)
						{
							int lineStart = UshortKeyEncryptor.GetLarger(buffer.@as(ProtocolConstants.SpaceBytes), buffer.@as(ProtocolConstants.TabBytes), 447, 437);
							capacity = maxLength - (buffer.U() - lineStart);
						}

						if (capacity < 16)
						{
							capacity = maxLength - 1;
						}

						// Calc number of original chars to read from field
						int fieldLen = escByteCount + (capacity * 3 / 4 / 2);

						// Integer division capacity*3/4/2 leaves room for two bytes per character,
						// so capacity 45 gives 16 characters. When more text remains, two
						// characters are taken off, leaving 14; otherwise the chunk runs to the
						// end of text.
						if (fieldLen > AtomFeedWriter3.GetStringLength<string>(text, 'Ȓ', 622))
						{
							fieldLen = AtomFeedWriter3.GetStringLength<string>(text, '·', 1019);
						}
						else
						{
							fieldLen -= 2;
						}

						encoder.M(Asn1Codec.PemEncodingHelper.EncodeWithCharset(ByteConverter.Substring(text, escByteCount, fieldLen), charset));
						encoder.DecodeMode();

						byte[] bytes = encoder.L();

						iso2022PS.n(textBytes, 0, textBytes.Length);
						iso2022PS.n(bytes, 0, bytes.Length);
						iso2022PS.n(endBytes, 0, endBytes.Length);

						// CrLfBytes follows every encoded word except the last, so a long run
						// spans several lines.
						if (fieldLen < AtomFeedWriter3.GetStringLength<string>(text, 'ʳ', 719))
						{
							iso2022PS.n(ProtocolConstants.CrLfBytes, 0, ProtocolConstants.CrLfBytes.Length);
						}

						num = AppendWrapped(buffer, iso2022PS.B(), num, maxLength);

						// escByteCount is the index of the next character of text to encode, not a
						// byte count.
						escByteCount = fieldLen;

						iso2022PS.g(ProtocolConstants.SpaceBytes);
					}
					catch (Exception)
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		/// Example with no defaultCharset: in "Héllo world" the 'é' switches prev_cs to UTF-8,
		/// later ASCII characters do not switch back, and the whole text goes to EncodeWord as one
		/// UTF-8 run. Output bytes gather in encstr and come back as ASCII text, and bufSize is the
		/// line length passed on to EncodeWord.
		/// </summary>
		public static string DecodeHeader(string prefix, string value, int bufSize, string defaultCharset)
		{
			ByteBuffer encstr = new ByteBuffer();

			encstr.Q(prefix);

			// out_str holds finished tokens of the current run, inclosed_str the token being read
			// with its leading whitespace, word_cs that token's charset, prev_cs the run's charset
			// and linestart_cs the charset of the run before.
			string out_str = "";
			string inclosed_str = "";
			string word_cs = "";
			string prev_cs = "";
			string linestart_cs = "";

			for (int pos = 0; pos < value.Length; pos++)
			{
				char ch = KeyParser.GetCharAt<string>(value, pos, 878, 'ͨ');
				// Line breaks become spaces, so the input's own breaks never reach the output.
				if (ch == '\r' || ch == '\n')
				{
					ch = ' ';
				}

				if (ch == ' ' || ch == '\t')
				{
					out_str = ListFeeds.ConcatStrings<string, string>(out_str, inclosed_str, 480, 411);
					inclosed_str = Sha256Hash.ConcatPair<object, object>((object)ch, "", 'ɩ', 'Ȟ');
					word_cs = "";
				}
				else if (ch == '"')
				{
					// Unless inclosed_str passes the backslash check, a quote ends the run:
					// pending text is encoded with prev_cs, the quote is written plain and all
					// charset state resets.
					if (!TransformHost.h<string, string>(MIRORELItemSorter.ConvertToString<object>(inclosed_str, 122, 101), "\\", 533, 626))
					{
						out_str = ListFeeds.ConcatStrings<string, string>(out_str, inclosed_str, 387, 504);

						if (AtomFeedWriter3.GetStringLength<string>(out_str, 'Ę', 356) > 0)
						{
							EncodeWord(encstr, MIRORELItemSorter.ConvertToString<object>(out_str, 181, 170), prev_cs, linestart_cs, bufSize);
						}

						out_str = "";
						EncodeWord(encstr, "\"", "", prev_cs, bufSize);

						linestart_cs = prev_cs = word_cs = "";
						inclosed_str = "";
					}
					else
					{
						inclosed_str = Sha256Hash.ConcatPair<object, object>(inclosed_str, (object)ch, 'ˎ', 'ʹ');
					}
				}
				else
				{
					string ch_cs = GetCharsetForChar(ch);
					if (!ObjectStack.AreStringsEqual<string, string>(ch_cs, word_cs, 381, 259))
					{
						// A return to the run's charset only updates word_cs. With a
						// defaultCharset, a run not yet in it is flushed and the default applies.
						// Without one, only a character needing UTF-8 flushes and starts a new
						// run, so a plain character after a UTF-8 one causes no switch.
						if (ObjectStack.AreStringsEqual<string, string>(ch_cs, prev_cs, 800, 862))
						{
							word_cs = ch_cs;
						}
						else if (!ObjectStack.AreStringsEqual<string, string>(prev_cs, defaultCharset, 671, 737) && AtomFeedWriter3.GetStringLength<string>(defaultCharset, 'Ņ', 313) > 0)
						{
							if (AtomFeedWriter3.GetStringLength<string>(out_str, 'D', 56) > 0)
							{
								EncodeWord(encstr, MIRORELItemSorter.ConvertToString<object>(out_str, 123, 100), prev_cs, linestart_cs, bufSize);
							}

							out_str = "";
							linestart_cs = prev_cs;

							prev_cs = word_cs = defaultCharset;
						}
						else if (!ObjectStack.AreStringsEqual<string, string>(ch_cs, "", 349, 291) && AtomFeedWriter3.GetStringLength<string>(defaultCharset, 'Ȝ', 608) == 0)
						{
							if (AtomFeedWriter3.GetStringLength<string>(out_str, 'ϱ', 909) > 0)
							{
								EncodeWord(encstr, out_str.ToString(), prev_cs, linestart_cs, bufSize);
							}

							out_str = "";
							linestart_cs = prev_cs;

							prev_cs = word_cs = ch_cs;
						}
					}

					inclosed_str = string.Concat(inclosed_str, ch);
				}
			}

			// The last token and run are encoded in every case, even when empty.
			out_str += inclosed_str;
			EncodeWord(encstr, out_str, prev_cs, linestart_cs, bufSize);

			string o = Asn1Codec.PemEncodingHelper.DecodeAsciiText(encstr.B());

			return o;
		}

		internal string DecodeValue(string src)
		{
			string dest = ParsePositiveIntOrThrow(src);
			return dest;
		}

		/// <summary>
		/// Each "=?charset?code?text?=" found is replaced by its decoded text, and plain text
		/// between words is kept, passed through TrimText once output exists. A "b" code in any
		/// case selects textType 1, and any other code selects 2 after an extra step on the text. A
		/// word that throws while decoding is dropped.
		/// </summary>
		public static string ParsePositiveIntOrThrow(string si)
		{
			string so = "";

			int posStart;
			int posEnd;
			int posCharset;

			int so_pos = 0;

			Transcoder tk = new Transcoder(null, new object());

			while (true)
			{
				posStart = SignedDataSequence.FindIndex<string, string>(si, "=?", so_pos, 'Ġ', 262);
				if (posStart == -1)
				{
					break;
				}

				posStart += 2;

				posEnd = SignedDataSequence.FindIndex<string, string>(si, "?=", posStart, 'ʳ', 661);
				if (posEnd == -1)
				{
					break;
				}

				string plain = ByteConverter.Substring(si, so_pos, posStart - 2);
				so = ListFeeds.ConcatStrings<string, string>(so, AtomFeedWriter3.GetStringLength<string>(so, 'ʒ', 750) > 0 ? ValidateTag.TrimText<string>(plain, 946, 'ϑ') : plain, 276, 367);

				posCharset = SignedDataSequence.FindIndex<string, string>(si, "?", posStart, '\u0094', 178);
				if (posCharset == -1)
				{
					break;
				}

				string charset = ByteConverter.Substring(si, posStart, posCharset);

				posCharset++;

				int posTransCode = SignedDataSequence.FindIndex<string, string>(si, "?", posCharset, '\u0010', 54);

				if (posTransCode == -1)
				{
					break;
				}

				string transEncoding = ByteConverter.Substring(si, posCharset, posTransCode);

				posTransCode++;

				so_pos = SignedDataSequence.FindIndex<string, string>(si, "?=", posTransCode, 'ɀ', 614);

				// With no closing "?=", so_pos goes back to the "=?" so the rest is copied
				// untouched. The earlier breaks leave so_pos after the last decoded word, so the
				// remainder is copied from there.
				if (so_pos == -1)
				{
					so_pos = posStart - 2;
					break;
				}

				string enc = ByteConverter.Substring(si, posTransCode, so_pos);

				try
				{
					int textType = ByteConverter.EqualsIgnoreCase(transEncoding, "b") ? 1 : 2;

					if (textType == 2)
					{
						enc = AssemblyCache.w<string>(enc, '_', ' ', 929, 1000);
					}

					tk.t(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(enc));

					tk.Q(textType);
					tk.Process(1);

					so = ListFeeds.ConcatStrings<string, string>(so, Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict(tk.UpdateEndTicks(), charset), 176, 203);
				}
				catch (Exception)
				{
				}

				// Skips the "?=" and one space right after it, so that space is not copied as
				// plain text before the next word.
				so_pos += 2;

				if (SignedDataSequence.FindIndex<string, string>(si, " ", so_pos, 'Ə', 425) == so_pos)
				{
					so_pos++;
				}
			}

			so = ListFeeds.ConcatStrings<string, string>(so, ByteConverter.SubstringFromIndex(si, so_pos), 850, 809);

			string data_str = "";
			int pos = 0;

			while (true)
			{
				// In the second pass, each segment from an opening escape through a closing
				// escape, escapes included, is decoded with Iso2022JpName. Text between segments
				// is copied, and a segment that throws is dropped.
				int chPos = SignedDataSequence.FindIndex<string, string>(so, "\u001B$@", pos, 'ʅ', 675);
				if (chPos == -1)
				{
					chPos = SignedDataSequence.FindIndex<string, string>(so, "\u001B$B", pos, 'æ', 192);
				}

				if (chPos == -1)
				{
					break;
				}

				data_str += ByteConverter.Substring(so, pos, chPos);

				pos = SignedDataSequence.FindIndex<string, string>(so, "\u001B(B", chPos, '\u0003', 37);

				if (pos == -1)
				{
					pos = SignedDataSequence.FindIndex<string, string>(so, "\u001B(J", chPos, 'C', 101);
				}

				if (pos == -1)
				{
					break;
				}

				// Closing escapes are 3 characters long, so pos moves past the whole escape.
				pos += 3;

				try
				{
					data_str += Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(ByteConverter.Substring(so, chPos, pos)), Asn1Codec.PemEncodingHelper.Iso2022JpName);
				}
				catch (Exception)
				{
				}
			}

			if (pos >= 0 && pos < so.Length)
			{
				data_str += ByteConverter.SubstringFromIndex(so, pos);
			}

			// Leading and trailing whitespace of the combined result is removed.
			string o = data_str.Trim();

			return o;
		}

		internal string GetStringFromBytes(byte[] buf, int offset, int len)
		{
			// Reading uses mainType as the charset when it is non-empty and default decoding
			// otherwise. offset and len pick the range of buf.
			string text = this.mainType != null && AtomFeedWriter3.GetStringLength<string>(this.mainType, 'ˉ', 693) > 0 ? Asn1Codec.PemEncodingHelper.DecodeRangeWithCharset(buf, offset, len, this.mainType) : Asn1Codec.PemEncodingHelper.DecodeRangeDefault(buf, offset, len);
			return text;
		}

		internal string ReadBytesAsString(byte[] buf)
		{
			string text = this.mainType != null && AtomFeedWriter3.GetStringLength<string>(this.mainType, '.', 82) > 0 ? Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict(buf, this.mainType) : Asn1Codec.PemEncodingHelper.DecodeDefault(buf);
			return text;
		}

		internal byte[] GetBytes(string str)
		{
			// Writing uses subType as the charset when it is non-empty and UTF-8 otherwise.
			byte[] buf = this.subType != null && AtomFeedWriter3.GetStringLength<string>(this.subType, 'Ϸ', 907) > 0 ? Asn1Codec.PemEncodingHelper.EncodeWithCharset(str, this.subType) : EncodingUtilities.EncodeUtf8(str);
			return buf;
		}

		internal void ParseCharset(string contentType)
		{
			// With mainType null, as after mode 0 or the detectMode-false constructor, nothing is
			// parsed. SetMode(1), ParseType or ParseIntOrZero must set it first.
			if (this.mainType == null)
			{
				return;
			}

			// For "text/plain; charset=\"utf-8\"" the value runs from after '=' to the end, since
			// no ';' follows. It trims to "\"utf-8\"", loses one quote at each end and becomes
			// "utf-8" before ResolveEncodingName maps it.
			int posCharset = CatchKeyword.CompareText<string, string>(CsvWriter.TransformValue<string>(contentType, 1004, 1014), "charset", 822, 770);
			if (posCharset == -1)
			{
				return;
			}

			posCharset = SignedDataSequence.FindIndex<string, string>(contentType, "=", posCharset, 'Ρ', 903);
			if (posCharset == -1)
			{
				return;
			}

			int valStart = posCharset + 1;
			// A ';' after the value ends it, so later parameters are not included.
			posCharset = SignedDataSequence.FindIndex<string, string>(contentType, ";", valStart, '˙', 767);

			this.mainType = posCharset == -1 ? ByteConverter.SubstringFromIndex(contentType, valStart) : ByteConverter.Substring(contentType, valStart, posCharset);
			this.mainType = ValidateTag.TrimText<string>(this.mainType, 452, 'Ƨ');

			if (ZipEntryMetadata.EvaluateStringCondition<string, string>(this.mainType, "\"", 268, 381) || ZipEntryMetadata.EvaluateStringCondition<string, string>(this.mainType, "'", 242, 131))
			{
				this.mainType = ByteConverter.SubstringFromIndex(this.mainType, 1);
			}

			if (TransformHost.h<string, string>(this.mainType, "\"", 32, 71) || TransformHost.h<string, string>(this.mainType, "'", 949, 978))
			{
				this.mainType = ByteConverter.Substring(this.mainType, 0, this.mainType.Length - 1);
			}

			this.mainType = Asn1Codec.PemEncodingHelper.ResolveEncodingName(this.mainType);
		}

		/// <summary>
		/// Returns a new buffer in which a period at the very start, and each period right after an
		/// LF, is followed by a second period.
		/// </summary>
		internal static ByteBuffer EscapeDots(ByteBuffer 인코딩스트림)
		{
			int pos = 0;

			int posCrLf;

			byte[] smtpPeriodInBeginningStart = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(".");

			byte[] vbCrLf = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("\n.");
			ByteBuffer data_stream = new ByteBuffer();

			// The first line has no LF in front of it, so a period at the start is doubled here
			// and pos moves past it.
			if (인코딩스트림.aN(smtpPeriodInBeginningStart) == 0)
			{
				data_stream.I(smtpPeriodInBeginningStart).I(smtpPeriodInBeginningStart);
				pos = 1;
			}

			while ((posCrLf = 인코딩스트림.j(vbCrLf, pos)) > 0)
			{
				data_stream.I(인코딩스트림.U(pos, posCrLf)).I(vbCrLf).I(smtpPeriodInBeginningStart);

				// pos moves past the LF and period just copied, so the search resumes after them.
				pos = posCrLf + 2;
			}

			// Whatever follows the last match is copied unchanged.
			return data_stream.I(인코딩스트림.U(pos, 인코딩스트림.U()));
		}
	}
}
