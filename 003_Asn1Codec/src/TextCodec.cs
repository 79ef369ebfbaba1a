/*
 * Converts between strings and bytes under named charsets, reads and writes big- and little-endian
 * integers in byte arrays, formats bytes as hex, splits and joins strings, and pulls values out of
 * header text. Many helpers map null input to the shared empty values inherited from TextTokens
 * instead of throwing. Charset choice runs through DecodeWithName and EncodeWithName, which fall
 * back to US-ASCII or the default encoding when no name is given. DecodeByPlatform and
 * EncodeByPlatform pick US-ASCII on Windows CE and ISO-8859-1 elsewhere. The certificate marker
 * bytes at the end are built by EncodeByPlatform while the type initializes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Asn1Codec {
	internal class TextCodec : TextTokens {
		internal const int ModeZero = 0;
		internal const int ModeOne = 1;
		internal const int ModeTwo = 2;

		public static long UnixTimeSeconds() {
			// Division binds tighter than &, so milliseconds become seconds first and the mask
			// keeps the low 32 bits, giving a value in 0..4294967295.
			long seconds = global::ArrayCopier.CurrentTimeMillis() / 1000 & 0xffffffffL;
			return seconds;
		}

		public static string StringOrEmpty(string value) {
			return value != null ? value : TextTokens.EmptyText;
		}

		public static byte[] BytesOrEmpty(byte[] value) {
			return value != null ? value : TextTokens.EmptyBytes;
		}

		public static string NonNullString(string value) {
			return value != null ? value : TextTokens.EmptyText;
		}

		/// <summary>
		/// CopyRange allocates a new array, so the result never shares storage with value.
		/// </summary>
		public static byte[] CopyBytesOrEmpty(byte[] value) {
			return value != null ? CopyRange(value, 0, value.Length) : TextTokens.EmptyBytes;
		}

		/// <summary>
		/// offset is clamped into 0..data.Length and count into 0..(data.Length - offset). For
		/// example, length 10, offset 8, count 5 copies the two bytes at 8 and 9, and offset -3 is
		/// read as 0.
		/// </summary>
		public static byte[] SafeSubBytes(byte[] data, int offset, int count) {
			if (null == data) {
				return TextTokens.EmptyBytes;
			}
			if (offset < 0) {
				offset = 0;
			} else {
				if (offset > data.Length) {
					offset = data.Length;
				}
			}
			if (count < 0) {
				count = 0;
			}
			if (offset + count > data.Length) {
				count = data.Length - offset;
			}
			return CopyRange(data, offset, count);
		}

		/// <summary>
		/// There are no bounds checks here; Array.Copy throws on an out-of-range request, which is
		/// why SafeSubBytes clamps its arguments before calling.
		/// </summary>
		private static byte[] CopyRange(byte[] source, int offset, int count) {
			byte[] result = new byte[count];
			System.Array.Copy(source, offset, result, 0, count);
			return result;
		}

		internal static byte[] StringToBytes(string text) {
			return text != null ? EncodeDefault(text) : TextTokens.EmptyBytes;
		}

		/// <summary>
		/// Walks back from the last character past every CR and LF, then hands the text up to the
		/// last other character to ConcatValues with NewLineString. So "abc\r\n\n" and "abc" both
		/// end in a single NewLineString, and text made only of CR and LF gives EmptyText.
		/// </summary>
		internal static string TrimTrailingNewlines(string text) {
			if (null == text || text.Length == 0) {
				return TextTokens.EmptyText;
			}
			int index = text.Length - 1;
			while (index >= 0) {
				if (((text[index] != '\r') && (text[index] != '\n'))) {
					return AtomFeed.ConcatValues<string, string>(SubstringRange(text, 0, index + 1), TextTokens.NewLineString, 515, 570);
				}
				index--;
			}
			return TextTokens.EmptyText;
		}

		internal static string ExtractHeaderValue(string headers, string name) {
			string lowerHeaders = FileServer.ToLowerText<string>(headers, 162, '®');
			name = AtomFeed.ConcatValues<string, string>(FileServer.ToLowerText<string>(name, 162, '®'), ": ", 339, 362);
			// The name may open the headers at offset 0; otherwise it is searched after
			// NewLineString and 2 is added to the found index, so a miss (-1) turns into 1, which
			// the next check treats as not found.
			int start = TripleDesHelper.MatchStrings<string, string>(lowerHeaders, name, 589, 638) ? 0 : nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(lowerHeaders, AtomFeed.ConcatValues<string, string>(TextTokens.NewLineString, name, 34, 27), 16, ';') + 2;
			if (start == (-1) || start == 1) {
				return TextTokens.EmptyText;
			}
			// name already ends in ": ", so start now points at the first character of the value.
			// Positions found in lowerHeaders are used on headers, so lowering must keep the text
			// length.
			start += StringLengthHelper.LengthOf<string>(name, 277, 310);
			TextBuffer value = new TextBuffer();
			int end = start;
			// Each pass copies one line of the value from the original headers, keeping its case.
			// The loop goes on only while the line after the break starts with a space or tab, so
			// folded continuation lines are joined with their leading whitespace kept.
			while (true) {
				end = RequestOptions.FindIndex<string, string>(lowerHeaders, TextTokens.NewLineString, start, 'ŉ', 'Ĺ');
				value.AppendString(end == -1 ? SubstringFrom(headers, start) : SubstringRange(headers, start, end));
				start = end + 2;
				if ((end == (-1)) || (end + 2 >= StringLengthHelper.LengthOf<string>(headers, 157, 190) || (CryptoHelpers.GetCharAt<string>(headers, end + 2, 733, 758) != ' ' && headers[end + 2] != '\t'))) {
					break;
				}
			}
			return value.ToString();
		}

		internal static int ParseIntOrZero(string text) {
			try {
				// Any exception from the lookup yields 0, so a real 0 cannot be told apart from a
				// failed parse.
				return KeyStoreEntry.LookupTableIndex<string>(text, 'Ǚ', 428);
			} catch (Exception) {
				return 0;
			}
		}

		/// <summary>
		/// Little-endian shifts byte i left by 8 * i, while big-endian shifts the running result.
		/// Bytes {0x01, 0x02} give 0x0201 = 513 little-endian and 0x0102 = 258 big-endian.
		/// </summary>
		internal static int ReadUIntWithOrder(byte[] data, int offset, int count, bool littleEndian) {
			int result = 0;
			if (littleEndian) {
				for (int i = 0; i < count; i++) {
					result |= (data[offset++] & 0xff) << 8 * i;
				}
			} else {
				while (count-- > 0) {
					result = result << 8 | data[offset++] & 0xff;
				}
			}
			return result;
		}

		internal static int ReadBigEndianInt(byte[] data, int offset, int count) {
			return ReadUIntWithOrder(data, offset, count, false);
		}

		internal static long ReadBigEndianLong(byte[] data, int offset, int count) {
			long result = 0L;
			while (count-- > 0) {
				result = result << 8 | data[offset++] & 0xff;
			}
			return result;
		}

		internal static int ParsePositiveInt(string text) {
			// The default message is built up front and thrown when the parsed value is negative;
			// a parse exception replaces it with one that wraps the exception's message. Zero
			// counts as valid.
			IEnumerable<char> message = MessageBuilder.Format<string, string, string>("Invalid argument: could parse a positive integer value from \"", text, "\".", 984, 'ι');
			try {
				int value = KeyStoreEntry.LookupTableIndex<string>(text, '{', 14);
				if (value >= 0) {
					return value;
				}
			} catch (Exception ex) {
				message = AtomFeed.ConcatValues<string, string>("Error parsing positive integer: ", AttributeCodec.ExtractErrorMessage<Exception>(ex, 352, 306), 323, 378);
			}
			throw new Exception((string)message);
		}

		internal static int ParseParenthesizedInt(string text) {
			int value = KeyStoreEntry.LookupTableIndex<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(text, '(', 1), '˽', 648);
			return value;
		}

		/// <summary>
		/// The mask walks down from the top byte until it meets a non-zero byte, leaving at least
		/// one byte, and the bytes are then written least significant first. 0x1234 gives length 2
		/// and {0x34, 0x12}, 0 gives {0x00}, and any negative value keeps all 4.
		/// </summary>
		internal static byte[] IntToMinimalBytes(int value) {
			int length = 4;
			uint mask = 0xff000000;
			while ((length > 1) && (0 == (mask & value))) {
				length--;
				mask >>= 8;
			}
			byte[] result = new byte[length];
			for (int i = 0; i < length; i++) {
				result[i] = (byte)value;
				value >>= 8;
			}
			return result;
		}

		/// <summary>
		/// Length is capped at 4 by ClampHelper.Min and filled big-endian from the last slot back,
		/// so 0x0102 with length 3 gives {0x00, 0x01, 0x02}.
		/// </summary>
		internal static byte[] IntToBytesOfLength(int value, int length) {
			length = ClampHelper.Min(length, 4, 'ϊ', 995);
			byte[] result = new byte[length];
			int i = 0;
			while (i < length) {
				result[length - i++ - 1] = (byte)(value & 0xff);
				value >>= 8;
			}
			return result;
		}

		internal static int ReadBytesAsInt(byte[] data, int offset, int count) {
			// count is capped at 4 and at the bytes left after offset, so reading 4 bytes at
			// offset 2 of a 3-byte array reads just one.
			count = ClampHelper.Min(count, 4, 'V', 127);
			count = ClampHelper.Min(count, data.Length - offset, 'đ', 312);
			int result = 0;
			for (int i = offset; i < offset + count; i++) {
				result = result << 8 | data[i] & 0xff;
			}
			return result;
		}

		/// <summary>
		/// Formats as uppercase hex and forces two characters: 10 gives "A", padded to "0A", and
		/// 0x1FF gives "1FF", cut to its first two characters "1F". Any exception becomes a generic
		/// "Invalid argument." exception.
		/// </summary>
		internal static string HexByteText(int value) {
			try {
				string hex = GeneralSettings.ToUpperText<string>(IntToHexText(value), '͉', 791);
				if (StringLengthHelper.LengthOf<string>(hex, 815, 780) > 2) {
					return SubstringRange(hex, 0, 2);
				} else {
					if (StringLengthHelper.LengthOf<string>(hex, 458, 489) < 2) {
						return AtomFeed.ConcatValues<string, string>("0", hex, 301, 276);
					}
					return hex;
				}
			} catch (Exception) {
				throw new Exception("Invalid argument.");
			}
		}

		internal static string BytesToHexList(byte[] data) {
			return JoinHexBytes(data, " ");
		}

		/// <summary>
		/// The separator goes only between bytes, so {0x0A, 0xFF} with " " gives "0A FF"; a null
		/// array gives EmptyText.
		/// </summary>
		internal static string JoinHexBytes(byte[] data, string separator) {
			if (null == data) {
				return TextTokens.EmptyText;
			}
			TextBuffer result = new TextBuffer();
			for (int i = 0; i < data.Length; i++) {
				result.AppendString(HexByteText((int)data[i]));
				if (i < data.Length - 1) {
					result.AppendString(separator);
				}
			}
			return PrimaryChannel.ConvertToString<object>(result, 103, ',');
		}

		/// <summary>
		/// Two nulls count as equal and one null as unequal; otherwise lengths must match and the
		/// first differing byte ends the scan.
		/// </summary>
		internal static bool BytesEqual(byte[] first, byte[] second) {
			if (null == first && null == second) {
				return true;
			}
			if (null == first || null == second || first.Length != second.Length) {
				return false;
			}
			for (int i = 0; i < first.Length; i++) {
				if (first[i] != second[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Every CR, LF, CR LF or LF CR becomes one CR LF, while two LFs in a row give two.
		/// previous records the last character kept; a space or tab writes one space only after an
		/// ordinary character and resets previous to 0. So runs of blanks collapse to one, and
		/// blanks at the start or right after a line break vanish: "a\r\n\tb" gives "a\r\nb".
		/// </summary>
		internal static string NormalizeLineEndings(string text) {
			TextBuffer result = new TextBuffer();
			char previous = (char)0;
			for (int i = 0; i < StringLengthHelper.LengthOf<string>(text, 506, 473); i++) {
				char current = CryptoHelpers.GetCharAt<string>(text, i, 506, 465);
				switch (current) {
				case '\n':
					if (previous == '\r') {
						previous = (char)0;
						continue;
					}
					result.AppendString("\r\n");
					break;
				case '\r':
					if (previous == '\n') {
						previous = (char)0;
						continue;
					}
					result.AppendString("\r\n");
					break;
				case '\t':
				case ' ':
					switch (previous) {
					case '\n':
					case '\r':
					case '\0':
						break;
					default:
						result.AppendChar(' ');
						break;
					}
					previous = (char)0;
					continue;
				default:
					result.AppendChar(current);
					break;
				}
				previous = current;
			}
			return result.ToString();
		}

		/// <summary>
		/// For positive inputs this adds between 1 and multiple: 10 with 8 gives 10 + (8 - 2) = 16,
		/// and 16 with 8 gives 24. A zero multiple throws DivideByZeroException.
		/// </summary>
		public static int RoundUpToMultiple(int value, int multiple) {
			return value + (multiple - (value % multiple));
		}

		public static string JoinStringArray(string separator, string[] items) {
			return JoinStringRange(separator, items, 0, items != null ? items.Length : 0);
		}

		public static string JoinStringRange(string separator, string[] items, int start, int count) {
			if (null == items) {
				return TextTokens.EmptyText;
			}
			// count becomes an exclusive end index: it is capped at the items left after start and
			// then start is added, so 5 items with start 3 and count 10 end at 3 + 2 = 5.
			count = ClampHelper.Min(count, items.Length - start, '͂', 875) + start;
			int first = start;
			TextBuffer result = new TextBuffer();
			// The loop runs from start to start + count. The separator goes before every item
			// except the first one taken.
			while (start < count) {
				if (start != first) {
					result.AppendString(separator);
				}
				result.AppendString(items[start]);
				start++;
			}
			return PrimaryChannel.ConvertToString<object>(result, 268, 'Ň');
		}

		/// <summary>
		/// Each character matching any separator closes the part before it. With trim, whitespace
		/// is stripped from both ends, and an empty part is kept only when keepEmpty is set. "a,
		/// b,,c" with "," and trim gives "a", "b", "c", or "a", "b", "", "c" with keepEmpty.
		/// </summary>
		public static string[] SplitWithOptions(string text, string separatorChars, bool trim, bool keepEmpty) {
			if (null == text || text.Length == 0) {
				return new string[0];
			}
			char[] chars = ReadWriteBuffer.ToCharBuffer<string>(text, 736, '˸');
			char[] separators = ReadWriteBuffer.ToCharBuffer<string>(separatorChars, 677, 'ʽ');
			StringArrayList parts = new StringArrayList();
			int partStart = 0;
			for (int i = 0; i < chars.Length; i++) {
				for (int j = 0; j < separators.Length; j++) {
					if (chars[i] == separators[j]) {
						int first = partStart;
						int last = i;
						if (trim) {
							while (first < last && CharClassifier.IsWhiteSpace(chars[first], 'Ć', 382)) {
								first++;
							}
							while (first < last && CharClassifier.IsWhiteSpace(chars[last - 1], 'ʂ', 762)) {
								last--;
							}
						}
						if ((first != last) || keepEmpty) {
							DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(parts, SubstringRange(text, first, last), 'ɐ', 576);
						}
						partStart = i + 1;
						break;
					}
				}
			}
			// The text after the last separator is added only when non-empty and is never trimmed.
			// So "a, b" gives "a" and " b" even with trim, and a trailing separator adds no empty
			// part.
			if (partStart < StringLengthHelper.LengthOf<string>(text, 853, 886)) {
				parts.Add(SubstringFrom(text, partStart));
			}
			return (string[])parts.ToArray(typeof(string));
		}

		public static string[] SplitSimple(string text, string separatorChars, bool trim) {
			return SplitWithOptions(text, separatorChars, trim, false);
		}

		public static string[] SplitToArray(string text, string separatorChars) {
			return SplitSimple(text, separatorChars, false);
		}

		public static int IndexOfObject(object[] items, object item) {
			for (int i = 0; i < items.Length; i++) {
				if (HeaderField.AreObjectsEqual<object, object>(item, items[i], 257, 330)) {
					return i;
				}
			}
			return (-1);
		}

		public static bool ContainsObject(object[] items, object item) {
			return IndexOfObject(items, item) >= 0;
		}

		public static bool ContainsInBoth(object[] first, object[] second, object item) {
			return ContainsObject(first, item) && ContainsObject(second, item);
		}

		public static string CapitalizeFirst(string text) {
			return AtomFeed.ConcatValues<string, string>(GeneralSettings.ToUpperText<string>(SubstringRange(text, 0, 1), '\r', 83), SubstringFrom(text, 1), 48, 9);
		}

		public static long ParseDecimalLong(string text) {
			return ParseLongRadix(text, 10);
		}

		/// <summary>
		/// Only 16 changes the parse; any other radix, 8 included, parses as decimal integer text.
		/// </summary>
		public static long ParseLongRadix(string text, int radix) {
			return ConnectionBase.ParseLong<string>(text, (radix == 16 ? NumberStyles.HexNumber : NumberStyles.Integer), 'Ə', 'ǚ');
		}

		public static char BufferCharAt(TextBuffer buffer, int index) {
			return buffer.CharAt(index);
		}

		/// <summary>
		/// end is exclusive and turned into a length, so start 2 and end 5 take three characters.
		/// </summary>
		public static string BufferSubstring(TextBuffer buffer, int start, int end) {
			return buffer.Substring(start, end - start);
		}

		public static string BufferTail(TextBuffer buffer, int start) {
			return BufferSubstring(buffer, start, buffer.Length);
		}

		public static string SubstringFrom(string text, int start) {
			return PaddedBlock.SliceFrom<string>(text, start, 'Ǵ', 431);
		}

		/// <summary>
		/// Takes an exclusive end like BufferSubstring and converts it to a length for
		/// ExtractSubstring.
		/// </summary>
		public static string SubstringRange(string text, int start, int end) {
			return ZipEntry.ExtractSubstring<string>(text, start, end - start, 366, 'Œ');
		}

		public static bool EqualsIgnoreCase(string first, string second) {
			return CompareIgnoreCase(first, second) == 0;
		}

		public static int CompareStrings(string first, string second) {
			return ComparableValue.CompareStrings<string, string>(first, second, 1, 100);
		}

		public static int CompareIgnoreCase(string first, string second) {
			return IgnoreCaseIndexer.Compare<string, string>(first, second, StringComparison.OrdinalIgnoreCase, 'Ȯ', 'Ɋ');
		}

		/// <summary>
		/// A null or empty name falls back to FallbackName, which is US-ASCII.
		/// </summary>
		internal static string DecodeWithName(byte[] data, int offset, int count, string encodingName) {
			if (encodingName == null || encodingName.Length == 0) {
				encodingName = FallbackName;
			}
			Encoding encoding = EncodingLookup.GetEncoding<string>(encodingName, 519, 600);
			return encoding.GetString(data, offset, count);
		}

		internal static string DecodeWithCharset(byte[] data, string encodingName) {
			return DecodeWithName(data, 0, data.Length, encodingName);
		}

		internal static string DecodeDefault(byte[] data) {
			return DecodeWithDefault(data, 0, data.Length);
		}

		internal static Encoding DefaultEncoding() {
			return (Encoding)RandomAccessStream.GetEncoding(0, '\u034F', '͙');
		}

		internal static string DecodeWithDefault(byte[] data, int offset, int count) {
			return TextCodec2.DecodeBytes<Encoding>(DefaultEncoding(), data, offset, count, 'ȉ', 'ɣ') as string;
		}

		internal static string DecodeAsciiBytes(byte[] data) {
			return DecodeByPlatform(data, 0, data.Length);
		}

		/// <summary>
		/// ISO-8859-1 maps each byte to one character, so off Windows CE the string length equals
		/// count.
		/// </summary>
		internal static string DecodeByPlatform(byte[] data, int offset, int count) {
			if (ConfigEntry2.GetPlatform<OperatingSystem>(NotationPacket.GetOSVersion(636, 593), 913, 1007) == PlatformID.WinCE) {
				return DecodeWithName(data, offset, count, AsciiName);
			} else {
				return DecodeWithName(data, offset, count, Latin1Name);
			}
		}

		/// <summary>
		/// Only one trailing zero byte is dropped: {0x41, 0x00} decodes just the first byte, while
		/// {0x41, 0x00, 0x00} keeps one zero.
		/// </summary>
		internal static string DecodeTrimNul(byte[] data) {
			if (null != data && data.Length > 0 && data[data.Length - 1] == (byte)0) {
				return DecodeRange(data, 0, data.Length - 1);
			} else {
				return DecodeRange(data, 0, data.Length);
			}
		}

		/// <summary>
		/// DecodeRange and EncodeFixed take their encoding from PgpVerifier.ResolveEncoding, not
		/// from DefaultEncoding, so they need not match DecodeDefault or EncodeDefault.
		/// </summary>
		internal static string DecodeRange(byte[] data, int offset, int count) {
			return TextCodec2.DecodeBytes<Encoding>(PgpVerifier.ResolveEncoding(61, 104), data, offset, count, '˟', 'ʵ') as string;
		}

		/// <summary>
		/// A null or empty name uses EncodeDefault, unlike DecodeWithName, which falls back to
		/// US-ASCII.
		/// </summary>
		internal static byte[] EncodeWithName(string text, string encodingName) {
			if (encodingName == null || encodingName.Length == 0) {
				return EncodeDefault(text);
			}
			return EncodingLookup.GetEncoding<string>(encodingName, 915, 972).GetBytes(text);
		}

		internal static byte[] EncodeDefault(string text) {
			return AesDecryptStream.EncodeString<Encoding, string>(DefaultEncoding(), text, 'ć', 366) as byte[];
		}

		internal static byte[] EncodeByPlatform(string text) {
			if (ConfigEntry2.GetPlatform<OperatingSystem>(NotationPacket.GetOSVersion(981, 1016), 416, 478) == PlatformID.WinCE) {
				return EncodeWithName(text, AsciiName);
			} else {
				return EncodeWithName(text, Latin1Name);
			}
		}

		internal static byte[] EncodeFixed(string text) {
			return AesDecryptStream.EncodeString<Encoding, string>(PgpVerifier.ResolveEncoding(735, 650), text, 'ï', 134) as byte[];
		}

		/// <summary>
		/// The "X" format gives uppercase hex with no padding, which HexByteText then pads or cuts.
		/// </summary>
		internal static string IntToHexText(int value) {
			return SocketInterruptedException.FormatWithPattern<string>(ref value, "X", 149, 188);
		}

		internal static long ParseHexLong(string text) {
			return HexParser.ParseLong<string>(text, NumberStyles.HexNumber, 641, '˽');
		}

		internal static long ParseHexLongStrict(string text) {
			return ConnectionBase.ParseLong<string>(text, NumberStyles.HexNumber, '˶', 'ʣ');
		}

		/// <summary>
		/// A NUL character is appended before the conversion, so "abc" yields four characters
		/// ending in '\0'.
		/// </summary>
		internal static char[] SplitToCharArray(string text) {
			return ReadWriteBuffer.ToCharBuffer<string>(AtomFeed.ConcatValues<string, string>(text, "\0", 418, 411), 6, '\u001E') as char[];
		}

		/// <summary>
		/// Casting to short keeps the low 16 bits, so bytes {0xFF, 0xFE} read as 0xFFFE = -2.
		/// </summary>
		public static short ReadShortAt(byte[] data, int offset) {
			return (short)ReadBigEndianBytes(data, offset, 2);
		}

		public static short ReadShortAtStart(byte[] data) {
			return ReadShortAt(data, 0);
		}

		public static int ReadIntAt(byte[] data, int offset) {
			return (int)ReadBigEndianBytes(data, offset, 4);
		}

		public static int ReadIntAtStart(byte[] data) {
			return ReadIntAt(data, 0);
		}

		public static long ReadLongAt(byte[] data, int offset) {
			return ReadBigEndianBytes(data, offset, 8);
		}

		public static long ReadLongAtStart(byte[] data) {
			return ReadLongAt(data, 0);
		}

		/// <summary>
		/// Reading stops at the end of data, so a short array gives fewer bytes without padding:
		/// {0x01} read for 2 bytes gives 1, not 256.
		/// </summary>
		public static long ReadBigEndianBytes(byte[] data, int offset, int count) {
			long result = 0L;
			while (count-- > 0 && offset < data.Length) {
				result = result << 8 | data[offset++] & 0xff;
			}
			return result;
		}

		/// <summary>
		/// Bytes are read from the highest position down to offset, so {0x01, 0x02} gives 0x0201 =
		/// 513. If offset + count - 1 lies past the end, the loop does not run and 0 is returned.
		/// </summary>
		public static long ReadLittleEndianBytes(byte[] data, int offset, int count) {
			long result = 0L;
			while (count > 0 && offset + count - 1 < data.Length) {
				result = result << 8 | data[offset + count - 1] & 0xff;
				count--;
			}
			return result;
		}

		public static byte[] ShortToBytes(short value) {
			return LongToBytesOfLength(value, 2);
		}

		public static byte[] IntToBytes(int value) {
			return LongToBytesOfLength(value, 4);
		}

		public static byte[] LongToBytes(long value) {
			return LongToBytesOfLength(value, 8);
		}

		/// <summary>
		/// Only the low length bytes of value are kept, most significant first: IntToBytes(258)
		/// gives {0x00, 0x00, 0x01, 0x02}.
		/// </summary>
		public static byte[] LongToBytesOfLength(long value, int length) {
			byte[] result = new byte[length];
			WriteBigEndianBytes(value, result, 0, length);
			return result;
		}

		public static byte[] LongToBytesLittle(long value, int length) {
			byte[] result = new byte[length];
			WriteLittleEndianBytes(value, result, 0, length);
			return result;
		}

		public static void WriteShortAt(short value, byte[] data, int offset) {
			WriteBigEndianBytes((long)value, data, offset, 2);
		}

		public static void WriteIntAt(int value, byte[] data, int offset) {
			WriteBigEndianBytes((long)value, data, offset, 4);
		}

		public static void WriteLongAt(long value, byte[] data, int offset) {
			WriteBigEndianBytes(value, data, offset, 8);
		}

		/// <summary>
		/// Fills from the last position back. value &gt;&gt;= 8 is an arithmetic shift, so with
		/// count above 8 a negative value fills the extra leading bytes with 0xFF and a positive
		/// one with 0x00.
		/// </summary>
		public static void WriteBigEndianBytes(long value, byte[] data, int offset, int count) {
			for (int i = offset + count - 1; i >= offset; i--) {
				data[i] = (byte)(value & 0xffL);
				value >>= 8;
			}
		}

		/// <summary>
		/// Writes the least significant byte first: 258 with count 2 writes {0x02, 0x01}.
		/// </summary>
		public static void WriteLittleEndianBytes(long value, byte[] data, int offset, int count) {
			for (int i = offset; i < offset + count; i++) {
				data[i] = (byte)(value & 0xffL);
				value >>= 8;
			}
		}

		public static string JoinWithSeparator(string[] items, string separator) {
			TextBuffer result = new TextBuffer();
			for (int i = 0; i < items.Length; i++) {
				// The separator is paired with every item except the last.
				result.AppendString(AtomFeed.ConcatValues<string, string>(items[i], i < (items.Length - 1) ? separator : "", 379, 322));
			}
			return PrimaryChannel.ConvertToString<object>(result, 968, '\u0383');
		}

		internal static string Utf8Name = "UTF-8";
		internal static string EmptyName = TextTokens.EmptyText;
		internal static string AsciiName = "US-ASCII";
		internal static string Latin1Name = "ISO-8859-1";
		internal static string Iso2022JpName = "ISO-2022-JP";
		internal static string ShiftJisName = "SJIS";
		internal static string PreferredName = EmptyName;
		/// <summary>
		/// DecodeWithName uses FallbackName whenever no charset name is given.
		/// </summary>
		internal static string FallbackName = AsciiName;
		/// <summary>
		/// Static initializers run in text order, so these markers must stay below AsciiName and
		/// Latin1Name. Above them, EncodeByPlatform would see null names and EncodeWithName would
		/// switch to EncodeDefault.
		/// </summary>
		internal static byte[] CertBeginMarker = EncodeByPlatform("-----BEGIN CERTIFICATE-----");
		internal static byte[] CertEndMarker = EncodeByPlatform("-----END CERTIFICATE-----");
	}
}
