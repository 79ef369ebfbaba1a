/*
 * Static helpers for turning text into bytes and back, Base64 and PEM wrapping, packing integers
 * into bytes, and splitting, trimming and normalizing strings. Text and bytes are converted
 * through UTF-8 by default, through Latin-1, through the platform's Encoding.Default, or through a
 * named charset that Negotiate first maps from common aliases. Base64, hex and algorithm-id
 * encoding all build a fresh Rpi for each call. Base64Encode, Encode and Decode catch
 * CodedException and return Rdn.ZeroLengthBytes instead. EncodePem and DecodePem build PEM markers
 * around a body, or find and strip them, and Base64-encode or decode that body. The only shared
 * state is the static arrays, which the static constructor sets once.
 */
using kwo170n;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;

namespace WelviVel.Common
{
	/// <summary>
	/// Every member is static, apart from the text field. Calls such as GetBytes and Substring
	/// resolve inside this class, and Rdn.ZeroLengthBytes serves as the common empty result.
	/// </summary>
	internal class Base64 : Rdn
	{
		internal const string DEFAULT_CHARSET = "UTF-8";
		internal const string EXTRA_CHARSET = "";
		internal const string US_ASCII = "US-ASCII";
		internal const string ISO_8859_1 = "ISO-8859-1";
		internal const string ISO_2022_JP = "ISO-2022-JP";
		internal const string SHIFT_JIS = "SJIS";
		internal const string EXTRA_CHARSET_2 = "";
		/// <summary>
		/// GetLatin1String and GetLatin1Bytes use this charset in place of ISO-8859-1 when the
		/// platform reports PlatformID.WinCE.
		/// </summary>
		internal const string WINCE_CHARSET = "US-ASCII";

		internal const int NONE = 0;
		internal const int BASE64 = 1;
		internal const int ENCODE = 2;
		internal static byte[] CERT_BEGIN;
		internal static byte[] CERT_END;
		/// <summary>
		/// DetectCharset tries these in order and returns the first one that fits, so the order
		/// decides which charset wins when several of them round-trip the same bytes.
		/// </summary>
		internal static string[] CHARSET_LIST;
		internal string text;

		/// <summary>
		/// Runs once before the class is first used, so the PEM marker bytes and the charset list
		/// are ready for every static call.
		/// </summary>
		static Base64()
		{
			CERT_BEGIN = GetLatin1Bytes("-----BEGIN CERTIFICATE-----");
			CERT_END = GetLatin1Bytes("-----END CERTIFICATE-----");
			CHARSET_LIST = new string[] { "ISO-2022-JP", DEFAULT_CHARSET, "SHIFT_JIS", "EUC-JP" };
		}

		/// <summary>
		/// Decodes the data with each candidate charset and re-encodes the result, returning the
		/// first charset whose output matches the input byte for byte, or "" when none matches. A
		/// decoding or encoding failure comes back as a CodedException from GetString or GetBytes,
		/// so it stops the search instead of moving on to the next candidate.
		/// </summary>
		public static string DetectCharset(byte[] data)
		{
			for (int i = 0; i < CHARSET_LIST.Length; i++)
			{
				string charset = CHARSET_LIST[i];
				byte[] encoded = GetBytes(GetString(data, charset), charset);
				if (Equals(data, encoded))
				{
					return charset;
				}
			}
			return "";
		}

		/// <summary>
		/// Division binds tighter than &amp;, so the value from RMO.v() is first divided by 1000
		/// and only then cut to its low 32 bits, which keeps the result within 0 to 4294967295.
		/// </summary>
		public static long getTime()
		{
			return RMO.v() / 1000L & 0xFFFFFFFFL;
		}

		public static string nonNull(string value)
		{
			return value == null ? "" : value;
		}

		public static byte[] nonNull(byte[] value)
		{
			return value == null ? Rdn.ZeroLengthBytes : value;
		}

		public static string EmptyIfNull(string value)
		{
			return value == null ? "" : value;
		}

		/// <summary>
		/// A null input gives the shared empty array. Any other input gives a newly allocated array
		/// of the same length, filled through CopyRange.
		/// </summary>
		public static byte[] Copy(byte[] value)
		{
			return value == null ? Rdn.ZeroLengthBytes : CopyRange(value, 0, value.Length);
		}

		/// <summary>
		/// The offset is clamped into 0..data.Length, then the length is clamped so the range ends
		/// inside the array. With a 10-byte array, offset 12 and length 5 become 10 and 0, giving
		/// an empty result, and offset 4 with length 20 becomes length 6.
		/// </summary>
		public static byte[] subArray(byte[] data, int offset, int length)
		{
			if (data == null)
			{
				return Rdn.ZeroLengthBytes;
			}
			if (offset < 0)
			{
				offset = 0;
			}
			else if (offset > data.Length)
			{
				offset = data.Length;
			}
			if (length < 0)
			{
				length = 0;
			}
			if (offset + length > data.Length)
			{
				length = data.Length - offset;
			}
			return CopyRange(data, offset, length);
		}

		private static byte[] CopyRange(byte[] data, int offset, int length)
		{
			byte[] result = new byte[length];
			HashtableProxy.r(data, offset, result, 0, length);
			return result;
		}

		internal static byte[] GetUtf8Bytes(string theString)
		{
			return theString == null ? Rdn.ZeroLengthBytes : GetBytes(theString);
		}

		/// <summary>
		/// Drops every trailing CR and LF and then appends Rdn.h once. Null, empty, or a line made
		/// only of CR and LF characters gives "".
		/// </summary>
		internal static string TerminateLine(string line)
		{
			if (line == null || line.Length == 0)
			{
				return "";
			}
			for (int i = line.Length - 1; i >= 0; i--)
			{
				if (line[i] != '\r' && line[i] != '\n')
				{
					return Substring(line, 0, i + 1) + Rdn.h;
				}
			}
			return "";
		}

		/// <summary>
		/// Only the headers are lowercased, not the name, so a name containing capitals never
		/// matches. Offsets found in the lowercased copy are then used to cut text out of the
		/// original headers.
		/// </summary>
		internal static string GetHeaderValue(string headers, string name)
		{
			string lower = headers.ToLower();
			name = name + ": ";
			// A miss from IndexOf (-1) becomes 1 once 2 is added, which is why 1 is tested next as
			// "not found". A match at the very start of the text is handled by StartsWith instead.
			int start = lower.StartsWith(name) ? 0 : lower.IndexOf(Rdn.h + name) + 2;
			if (start == -1 || start == 1)
			{
				return "";
			}
			start += name.Length;
			StringBuilder value = new StringBuilder();
			int end;
			// Appends one line segment per pass and carries on only while the next line begins
			// with a space or tab. A folded header value is therefore joined into one string,
			// keeping its leading whitespace.
			do
			{
				end = lower.IndexOf(Rdn.h, start);
				value.Append(end == -1 ? Substring(headers, start) : Substring(headers, start, end));
				start = end + 2;
			}
			while (end != -1 && end + 2 < headers.Length && (headers[end + 2] == ' ' || headers[end + 2] == '\t'));
			return value.ToString();
		}

		/// <summary>
		/// Any parse failure, including null or overflow, gives 0, so a real 0 cannot be told apart
		/// from bad input.
		/// </summary>
		internal static int ParseIntOrZero(string source)
		{
			try
			{
				return int.Parse(source);
			}
			catch (Exception)
			{
				return 0;
			}
		}

		internal static byte[] Base64Decode(byte[] inp)
		{
			return Base64Decode(GetString(inp));
		}

		/// <summary>
		/// Convert.FromBase64String skips whitespace, including line breaks, but throws
		/// FormatException on other invalid characters or a bad length. That exception is not
		/// caught here.
		/// </summary>
		internal static byte[] Base64Decode(string inp)
		{
			return Convert.FromBase64String(inp);
		}

		internal static byte[] Base64Encode(byte[] inp)
		{
			return Base64Encode(inp, true);
		}

		internal static byte[] Base64Encode(byte[] inp, bool withGzip)
		{
			return Base64Encode(inp, 0, inp.Length, withGzip);
		}

		internal static string Base64EncodeToString(byte[] inp)
		{
			return GetString(Base64Encode(inp, 0, inp.Length));
		}

		internal static byte[] Base64Encode(byte[] inp, int offset, int length)
		{
			return Base64Encode(inp, offset, length, true);
		}

		internal static byte[] Base64Encode(byte[] inp, int offset, int length, bool withGzip)
		{
			return Base64Encode(inp, offset, length, withGzip, 76);
		}

		/// <summary>
		/// The overloads above fill in maxLineLength 76 and withGzip true. A CodedException from
		/// J() gives an empty array, so callers cannot tell a failure from an empty input.
		/// </summary>
		internal static byte[] Base64Encode(byte[] inp, int offset, int length, bool withGzip, int maxLineLength)
		{
			Rpi d = new Rpi(null, new object());
			d.vX(withGzip);
			d.nv(false);
			d.r(inp, offset, length);
			d.vp(1);
			d.vY(maxLineLength);
			try
			{
				d.J();
			}
			catch (CodedException)
			{
				return Rdn.ZeroLengthBytes;
			}
			return d.P();
		}

		/// <summary>
		/// The string is turned into UTF-8 bytes, decoded, and the result is read back as UTF-8.
		/// DecodeNative does the same with Encoding.Default.
		/// </summary>
		internal static string Decode(int theAlgorithmId, string theUtf8EncodedString)
		{
			return GetString(Decode(theAlgorithmId, GetBytes(theUtf8EncodedString)));
		}

		internal static string DecodeNative(int theAlgorithmId, string theString)
		{
			return GetNativeString(Decode(theAlgorithmId, GetNativeBytes(theString)));
		}

		internal static byte[] Decode(int theAlgorithmId, byte[] theBytes)
		{
			return Decode(theAlgorithmId, theBytes, 0, theBytes.Length);
		}

		/// <summary>
		/// Mirrors Base64Encode: a fresh Rpi is set up with the input range and the algorithm id,
		/// and a CodedException gives Rdn.ZeroLengthBytes rather than being thrown.
		/// </summary>
		internal static byte[] Decode(int theAlgorithmId, byte[] theBytes, int theOffset, int theLength)
		{
			Rpi d = new Rpi(null, new object());
			d.O(false);
			d.D(theBytes, theOffset, theLength);
			d.vp(theAlgorithmId);
			try
			{
				d.g();
			}
			catch (CodedException)
			{
				return Rdn.ZeroLengthBytes;
			}
			return d.u();
		}

		internal static string Encode(int thePrefix, string theString)
		{
			return GetString(Encode(thePrefix, GetBytes(theString)));
		}

		internal static string EncodeNative(int thePrefix, string theString)
		{
			return GetNativeString(Encode(thePrefix, GetNativeBytes(theString)));
		}

		/// <summary>
		/// Only CR LF pairs are removed from the encoded text. A lone CR or LF is kept.
		/// </summary>
		internal static string EncodeSingleLine(int thePrefix, string theString)
		{
			string value = GetString(Encode(thePrefix, GetBytes(theString)));
			return value.Replace("\r\n", "");
		}

		internal static string EncodeNativeSingleLine(int thePrefix, string theString)
		{
			string value = GetNativeString(Encode(thePrefix, GetNativeBytes(theString)));
			return value.Replace("\r\n", "");
		}

		internal static string Encode(int thePrefix, string theString, bool doWsEncoding)
		{
			return GetString(Encode(thePrefix, GetBytes(theString), doWsEncoding));
		}

		internal static string EncodeNative(int thePrefix, string theString, bool doWsEncoding)
		{
			return GetNativeString(Encode(thePrefix, GetNativeBytes(theString), doWsEncoding));
		}

		internal static byte[] Encode(int thePrefix, byte[] theBytes)
		{
			return Encode(thePrefix, theBytes, 0, theBytes.Length, false);
		}

		internal static byte[] Encode(int thePrefix, byte[] theBytes, bool doWsEncoding)
		{
			return Encode(thePrefix, theBytes, 0, theBytes.Length, doWsEncoding);
		}

		internal static byte[] Encode(int thePrefix, byte[] theBytes, int theOffset, int theLength)
		{
			return Encode(thePrefix, theBytes, theOffset, theLength, false);
		}

		/// <summary>
		/// Every Encode overload ends here, with theDoWsEncoding false unless it is passed. Failure
		/// gives an empty array, as in Decode.
		/// </summary>
		internal static byte[] Encode(int theAlgorithmId, byte[] theBytes, int theOffset, int theLength, bool theDoWsEncoding)
		{
			Rpi e = new Rpi(null, new object());
			e.vc(false);
			e.nv(theDoWsEncoding);
			e.r(theBytes, theOffset, theLength);
			e.vp(theAlgorithmId);
			try
			{
				e.J();
			}
			catch (CodedException)
			{
				return Rdn.ZeroLengthBytes;
			}
			return e.P();
		}

		/// <summary>
		/// The reverse flag reads the bytes with the least significant one first. For {0x01, 0x02},
		/// reverse gives 0x0201 and the default gives 0x0102. Only up to four bytes fit in the int
		/// result.
		/// </summary>
		internal static int GetPair(byte[] bytes, int offset, int length, bool reverse)
		{
			int tmp = 0;
			if (reverse)
			{
				for (int i = 0; i < length; i++)
				{
					tmp |= (bytes[offset++] & 0xFF) << (8 * i);
				}
			}
			else
			{
				while (length-- > 0)
				{
					tmp = tmp << 8 | bytes[offset++] & 0xff;
				}
			}
			return tmp;
		}

		internal static int GetPair(byte[] bytes, int offset, int length)
		{
			return GetPair(bytes, offset, length, false);
		}

		/// <summary>
		/// Big-endian, like the non-reverse GetPair, but the result is a long, so up to eight bytes
		/// fit.
		/// </summary>
		internal static long getQuad(byte[] bytes, int offset, int length)
		{
			long tmp = 0L;
			while (length-- > 0)
			{
				tmp = tmp << 8 | bytes[offset++] & 0xff;
			}
			return tmp;
		}

		/// <summary>
		/// A negative number falls out of the try block and throws with the first message. A parse
		/// failure replaces that message with one built from the exception. Both cases use code
		/// 202.
		/// </summary>
		internal static int getPositiveInt(string source)
		{
			string message = "Invalid argument: could not parse a positive integer value from \"" + source + "\".";
			try
			{
				int result = int.Parse(source);
				if (result >= 0)
				{
					return result;
				}
			}
			catch (Exception ex)
			{
				message = "Error parsing positive integer: " + CodedException.P(ex);
			}
			throw new CodedException(202, message);
		}

		/// <summary>
		/// Surrounding whitespace is trimmed before parsing. A null source fails inside the try, so
		/// it is also reported as CodedException 202.
		/// </summary>
		internal static int getInt(string source)
		{
			try
			{
				return int.Parse(source.Trim());
			}
			catch (Exception ex)
			{
				string message = "Error parsing integer: " + CodedException.P(ex);
				throw new CodedException(202, message);
			}
		}

		/// <summary>
		/// Returns the fewest bytes, least significant first, that still hold the value. For 0x1234
		/// the top two mask bytes are zero, so the size stops at 2, giving {0x34, 0x12}. Zero gives
		/// {0}.
		/// </summary>
		internal static byte[] intToBytes(int theValue)
		{
			int payloadSize = 4;
			uint mask = 0xff000000;
			// The uint mask and the int value are both widened to long, so a negative value keeps
			// its sign bits and always takes four bytes.
			while (payloadSize > 1 && (mask & theValue) == 0)
			{
				payloadSize--;
				mask >>= 8;
			}
			byte[] payload = new byte[payloadSize];
			for (int i = 0; i < payloadSize; i++)
			{
				payload[i] = (byte)theValue;
				theValue >>= 8;
			}
			return payload;
		}

		/// <summary>
		/// Big-endian with a fixed width of at most 4 bytes. Writing 0x1234 with length 3 gives
		/// {0x00, 0x12, 0x34}. Shorter lengths keep only the low bytes.
		/// </summary>
		internal static byte[] intToBytes(int value, int length)
		{
			length = Math.Min(length, 4);
			byte[] allBytes = new byte[length];
			int i = 0;
			while (i < length)
			{
				allBytes[length - i++ - 1] = (byte)(value & 0xff);
				value >>= 8;
			}
			return allBytes;
		}

		/// <summary>
		/// Reads up to four big-endian bytes and stops early at the end of the array, so {0x01,
		/// 0x02} read with len 4 gives 0x0102.
		/// </summary>
		internal static int readInt(byte[] value, int offset, int len)
		{
			len = Math.Min(len, 4);
			len = Math.Min(len, value.Length - offset);
			int result = 0;
			for (int i = offset; i < offset + len; i++)
			{
				result = result << 8 | value[i] & 0xff;
			}
			return result;
		}

		/// <summary>
		/// Gives exactly two uppercase hex digits. 5 becomes "05", and longer output is cut to its
		/// first two characters, so -1 ("FFFFFFFF") becomes "FF" and 0x1AB becomes "1A".
		/// ToHexString only passes byte values, which never exceed two digits.
		/// </summary>
		internal static string ToHex(int value)
		{
			try
			{
				string hex = ToHexDigits(value).ToUpper();
				if (hex.Length > 2)
				{
					return Substring(hex, 0, 2);
				}
				if (hex.Length < 2)
				{
					return "0" + hex;
				}
				return hex;
			}
			catch (Exception)
			{
				throw new CodedException(202, "Invalid argument.");
			}
		}

		internal static string ToHexString(byte[] bytes)
		{
			return ToHexString(bytes, " ");
		}

		/// <summary>
		/// Null gives "". The separator is placed only between bytes, so {0x0A, 0xFF} with the
		/// default gives "0A FF".
		/// </summary>
		internal static string ToHexString(byte[] bytes, string separator)
		{
			if (bytes == null)
			{
				return "";
			}
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < bytes.Length; i++)
			{
				result.Append(ToHex(bytes[i]));
				if (i < bytes.Length - 1)
				{
					result.Append(separator);
				}
			}
			return result.ToString();
		}

		public static byte[] DecodeCertificate(byte[] theBytes)
		{
			return DecodePem(theBytes, "CERTIFICATE");
		}

		internal static byte[] EncodeCertificate(byte[] theBytes)
		{
			return EncodePem(theBytes, "CERTIFICATE");
		}

		/// <summary>
		/// The default padding of 5 gives the usual "-----BEGIN X-----" markers. The next overloads
		/// add an empty theCrLf and a line length of 72.
		/// </summary>
		internal static byte[] EncodePem(byte[] theBytes, string theType)
		{
			return EncodePem(theBytes, theType, 5);
		}

		internal static byte[] EncodePem(byte[] theBytes, string theType, int thePaddingChar)
		{
			return EncodePem(theBytes, theType, thePaddingChar, "");
		}

		internal static byte[] EncodePem(byte[] theBytes, string theType, int thePaddingChar, string theCrLf)
		{
			return EncodePem(theBytes, theType, thePaddingChar, 72, theCrLf);
		}

		/// <summary>
		/// Null or empty input gives an empty array and no markers. Only a body that IsBinary flags
		/// is Base64-encoded here. Any other body is assumed to be text already and is placed
		/// between the markers unchanged.
		/// </summary>
		internal static byte[] EncodePem(byte[] theBytes, string theType, int thePaddingChar, int lineLength, string theCrLf)
		{
			if (theBytes == null || theBytes.Length == 0)
			{
				return Rdn.ZeroLengthBytes;
			}
			// A non-empty theCrLf is made to end in CR LF and is written between the header line
			// and the body.
			if (theCrLf == null)
			{
				theCrLf = "";
			}
			else if (theCrLf.Length > 0 && !theCrLf.EndsWith("\r\n"))
			{
				theCrLf = theCrLf + "\r\n";
			}
			// thePaddingChar dashes are placed around the label, and spaces make up the rest of
			// five. A value of 3 gives "---  BEGIN CERTIFICATE  ---". A value of 5 or more adds no
			// spaces.
			string padding = "", spacing = "";
			for (int i = 0; i < thePaddingChar; i++)
				padding += '-';
			for (int i = thePaddingChar; i < 5; i++)
				spacing += ' ';
			byte[] header = GetLatin1Bytes(padding + spacing + "BEGIN " + theType.ToUpper() + spacing + padding + "\r\n");
			byte[] footer = GetLatin1Bytes(padding + spacing + "END " + theType.ToUpper() + spacing + padding + "\r\n");
			// Unlike Base64Encode, this call to J() has no catch, so a CodedException from
			// encoding reaches the caller.
			if (IsBinary(theBytes))
			{
				Rpi d = new Rpi(null, new object());
				d.r(theBytes, 0, theBytes.Length);
				d.vp(1);
				d.vY(lineLength);
				d.J();
				theBytes = d.P();
			}
			// Rdn.CrLfPair is added after the body unless ByteArrayBuilder.S returns true for it,
			// and the footer follows.
			byte[] appended = ByteArrayBuilder.S(theBytes, Rdn.CrLfPair) ? Rdn.ZeroLengthBytes : Rdn.CrLfPair;
			return new ByteArrayBuilder().m(header).g(theCrLf).m(theBytes).m(appended).m(footer).D();
		}

		/// <summary>
		/// Only the first 5000 bytes are scanned, so a byte above 127 later in the data does not
		/// make it count as binary.
		/// </summary>
		internal static bool IsBinary(byte[] data)
		{
			int dataLen = Math.Min(5000, data.Length);
			for (int i = 0; i < dataLen; i++)
			{
				if (data[i] > 127)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Accepts each byte from 43 up to 'z' (122), plus space, CR, LF and tab. Anything else,
		/// including bytes above 122, gives false. An empty array gives true.
		/// </summary>
		internal static bool IsValidText(byte[] data)
		{
			for (int i = 0; i < data.Length; i++)
			{
				int b = data[i] & 0xff;
				if ((b >= 43 || b == ' ' || b == '\r' || b == '\n' || b == '\t') && !(b > 'z'))
				{
					continue;
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// The markers have exactly five dashes and no spaces. EncodePem output made with other
		/// padding is not found by them and falls through to the case without a header.
		/// </summary>
		internal static byte[] DecodePem(byte[] data, string theType)
		{
			if (data == null || data.Length == 0)
			{
				return Rdn.ZeroLengthBytes;
			}
			byte[] header = GetLatin1Bytes("-----BEGIN " + theType.ToUpper() + "-----");
			byte[] footer = GetLatin1Bytes("-----END " + theType.ToUpper() + "-----");
			ByteArrayBuilder buffer = new ByteArrayBuilder();
			buffer.J(data);
			int begin = buffer.Z(header);
			// When no header is found, the text is wrapped in RMM. If its i() check passes, the
			// content is read through an RCg over RiX into a new input.Y-byte array, which
			// replaces data before the header search runs again. An IOException while reading
			// gives an empty array.
			if (begin == -1)
			{
				RMM input = new RMM(GetString(data));
				if (input.i())
				{
					StreamWrapperBase stream = null;
					try
					{
						stream = new RCg(new RiX(input));
						data = new byte[(int)input.Y];
						int count = 0;
						int offset = 0;
						// Reads until cY returns zero or less. Each pass asks only for the space
						// still left in the buffer.
						while ((count = stream.cY(data, offset, data.Length - offset)) > 0)
						{
							offset += count;
						}
						stream.bF();
						buffer.J(data);
					}
					catch (IOException)
					{
						return Rdn.ZeroLengthBytes;
					}
				}
				begin = buffer.Z(header);
			}
			// With a header, the body starts just after it. Without one, the whole data is taken
			// from position 0.
			if (begin >= 0)
			{
				begin += header.Length;
			}
			else if (begin < 0)
			{
				begin = 0;
			}
			int end = buffer.O(footer, begin);
			// A footer that is missing, or found before begin, makes the body run to the end of
			// the data. subArray then clamps the range.
			if (end < begin)
			{
				end = data.Length;
			}
			data = subArray(data, begin, end - begin);
			// A body with no byte above 127 in its first 5000 bytes is treated as Base64 text and
			// decoded. A FormatException from bad Base64 is not caught. A binary body is returned
			// as found.
			if (!IsBinary(data))
			{
				data = Base64Decode(data);
			}
			return data;
		}

		internal static bool equals(byte[] array1, byte[] array2)
		{
			return ByteArrayBuilder.r(DecodeCertificate(array1), DecodeCertificate(array2));
		}

		/// <summary>
		/// Two nulls are equal. A single null, or arrays of different lengths, are not. Otherwise
		/// the bytes are compared one by one.
		/// </summary>
		internal static bool Equals(byte[] array1, byte[] array2)
		{
			if (array1 == null && array2 == null)
			{
				return true;
			}
			if (array1 == null || array2 == null || array1.Length != array2.Length)
			{
				return false;
			}
			for (int index = 0; index < array1.Length; index++)
			{
				if (array1[index] != array2[index])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Turns CR, LF, CR LF and LF CR each into one CR LF and squeezes each run of spaces or
		/// tabs into a single space. Whitespace at the start of the text or right after a line
		/// break is dropped. "a \t b\r\nc" becomes "a b\r\nc".
		/// </summary>
		internal static string Normalize(string theText)
		{
			StringBuilder buf = new StringBuilder();
			char prev = '\0';
			for (int i = 0; i < theText.Length; i++)
			{
				char c = theText[i];
				switch (c)
				{
					// A LF right after a CR (or a CR right after a LF) closes a pair that has
					// already been written. prev is reset so that a third break character starts a
					// new line.
					case '\n':
						{
							if (prev == '\r')
							{
								prev = '\0';
								continue;
							}
							buf.Append("\r\n");
							break;
						}

					case '\r':
						{
							if (prev == '\n')
							{
								prev = '\0';
								continue;
							}
							buf.Append("\r\n");
							break;
						}

					// The first blank after a normal character writes one space and sets prev to
					// '\0'. Later blanks in the same run then see '\0' and add nothing.
					case '\t':
					case ' ':
						{
							if (prev != '\n' && prev != '\r' && prev != '\0')
							{
								buf.Append(' ');
							}
							prev = '\0';
							continue;
						}

					default:
						{
							buf.Append(c);
							break;
						}
				}
				prev = c;
			}
			return buf.ToString();
		}

		/// <summary>
		/// Null or empty text gives "", and an empty set of characters leaves the text unchanged.
		/// If every character is in the set, neither loop breaks, so start and end keep their
		/// defaults and the whole text comes back.
		/// </summary>
		public static string Trim(string theText, char[] chars)
		{
			if (IsEmpty(theText))
			{
				return "";
			}
			if (chars == null || chars.Length == 0)
			{
				return theText;
			}
			int start = 0;
			int end = theText.Length - 1;
			{
				int i = 0;
				while (i < theText.Length)
				{
					char c = theText[i];
					bool found = false;
					for (int j = 0; j < chars.Length; j++)
					{
						if (c == chars[j])
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						start = i;
						break;
					}
					i++;
				}
			}
			{
				int i = theText.Length - 1;
				while (i >= 0)
				{
					char c = theText[i];
					bool found = false;
					for (int j = 0; j < chars.Length; j++)
					{
						if (c == chars[j])
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						end = i;
						break;
					}
					i--;
				}
			}
			return Substring(theText, start, end + 1);
		}

		/// <summary>
		/// Rounds value up to the next multiple of interval, so 10 with 8 gives 16 and 16 with 8
		/// stays 16. An interval of 0 throws DivideByZeroException.
		/// </summary>
		public static int getSize(int value, int interval)
		{
			int remainder = value % interval;
			int size = (remainder == 0) ? value : value + (interval - remainder);
			return size;
		}

		public static string Join(string theSeperator, string[] theStrings)
		{
			return Join(theSeperator, theStrings, 0, theStrings != null ? theStrings.Length : 0);
		}

		/// <summary>
		/// A null array gives "". The length is clamped to what is left after offset, so Join(",",
		/// {"a","b","c"}, 1, 5) gives "b,c".
		/// </summary>
		public static string Join(string theSeperator, string[] array, int offset, int length)
		{
			if (array == null)
			{
				return "";
			}
			length = Math.Min(length, array.Length - offset);
			StringBuilder result = new StringBuilder();
			// The loop bound is offset plus the clamped length, and no separator goes
			// before the first element taken.
			for (int cell = offset; cell < offset + length; cell++)
			{
				if (cell != offset)
				{
					result.Append(theSeperator);
				}
				result.Append(array[cell]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Each character of splitString counts as a separator on its own, not the whole string.
		/// Split("a, b,,c", ",", true, false) gives "a", "b", "c". A separator at the very end adds
		/// no empty last piece, even when returnEmpty is true.
		/// </summary>
		public static string[] Split(string source, string splitString, bool doTrim, bool returnEmpty)
		{
			if (source == null || source.Length == 0)
			{
				return new string[0];
			}
			char[] sourceChars = source.ToCharArray();
			char[] chars = splitString.ToCharArray();
			ArrayList result = new ArrayList();
			int k, i = 0;
			for (k = 0; k < sourceChars.Length; k++)
			{
				for (int j = 0; j < chars.Length; j++)
				{
					if (sourceChars[k] == chars[j])
					{
						int start = i;
						int end = k;
						if (doTrim)
						{
							while (start < end && char.IsWhiteSpace(sourceChars[start]))
							{
								start++;
							}
							while (start < end && char.IsWhiteSpace(sourceChars[end - 1]))
							{
								end--;
							}
						}
						// A piece that is empty after trimming is kept only when returnEmpty is
						// set.
						if (!(start == end && !returnEmpty))
						{
							result.Add(Substring(source, start, end));
						}
						i = k + 1;
						break;
					}
				}
			}
			// The text after the last separator is added here, trimmed with string.Trim when
			// doTrim is set.
			if (i < source.Length)
			{
				string theConvertedString = Substring(source, i);
				if (doTrim)
				{
					theConvertedString = theConvertedString.Trim();
				}
				if (!(theConvertedString.Length <= 0 && !returnEmpty))
				{
					result.Add(theConvertedString);
				}
			}
			return (string[])result.ToArray(typeof(string));
		}

		public static string[] Split(string source, string splitString, bool doTrim)
		{
			return Split(source, splitString, doTrim, false);
		}

		public static string[] split(string source, string splitString)
		{
			return Split(source, splitString, false);
		}

		/// <summary>
		/// object.Equals handles nulls, so a null obj matches the first null element. The result is
		/// -1 when nothing matches.
		/// </summary>
		public static int indexOf(object[] allObjects, object obj)
		{
			for (int i = 0; i < allObjects.Length; i++)
			{
				if (object.Equals(obj, allObjects[i]))
				{
					return i;
				}
			}
			return -1;
		}

		public static bool contains(object[] allObjects, object obj)
		{
			return indexOf(allObjects, obj) >= 0;
		}

		public static bool contains(object[] allObjects1, object[] allObjects2, object obj)
		{
			return contains(allObjects1, obj) && contains(allObjects2, obj);
		}

		/// <summary>
		/// An empty string throws, because Substring(str, 0, 1) asks for a character that is not
		/// there.
		/// </summary>
		public static string Capitalize(string str)
		{
			string head = Substring(str, 0, 1);
			string tail = Substring(str, 1);
			return head.ToUpper() + tail;
		}

		public static long parseLong(string text)
		{
			return ParseLong(text, 10);
		}

		/// <summary>
		/// Only radix 16 changes the parse style, to HexNumber, which accepts no "0x" prefix. Any
		/// other radix is parsed as decimal, so ParseLong("ff", 16) gives 255 but radix 8 still
		/// reads decimal digits.
		/// </summary>
		public static long ParseLong(string theText, int theRadix)
		{
			NumberStyles radix = (theRadix == 16 ? NumberStyles.HexNumber : NumberStyles.Integer);
			return long.Parse(theText, radix);
		}

		internal static string HexEncode(byte[] theBytes)
		{
			return GetLatin1String(Encode(8, theBytes));
		}

		internal static byte[] HexDecode(string theString)
		{
			return Decode(8, GetLatin1Bytes(theString));
		}

		/// <summary>
		/// The value is written big-endian into theLength bytes, so high bytes beyond that width
		/// are lost, and then passed to Encode with id 8.
		/// </summary>
		internal static string SerialHex(long theValue, int theLength)
		{
			byte[] serial = GetBytes(theValue, theLength);
			return GetString(Encode(8, serial));
		}

		internal static string SerialHex(long theValue, int theLength, bool theSpaceDelimited)
		{
			return GetString(Rpi.N(GetBytes(theValue, theLength), theSpaceDelimited));
		}

		/// <summary>
		/// Accepts only 0-9, a-f and A-F. An empty array gives true.
		/// </summary>
		internal static bool IsHex(byte[] bytes)
		{
			int tmp;
			int a = 'a', f = 'f', A = 'A', F = 'F', _0 = '0', _9 = '9';
			for (int i = 0; i < bytes.Length; i++)
			{
				tmp = bytes[i] & 0xff;
				if ((tmp >= a && tmp <= f) || (tmp >= A && tmp <= F) || (tmp >= _0 && tmp <= _9))
					continue;
				return false;
			}
			return true;
		}

		public static char CharAt(Riw theStringBuffer, int theIndex)
		{
			return theStringBuffer.g(theIndex);
		}

		/// <summary>
		/// Takes an end index, not a length, like the string overloads below, and passes end minus
		/// start to C.
		/// </summary>
		public static string Substring(Riw theStringBuffer, int theStart, int theEnd)
		{
			return theStringBuffer.C(theStart, theEnd - theStart);
		}

		public static string Substring(Riw theStringBuffer, int theStart)
		{
			return Substring(theStringBuffer, theStart, theStringBuffer.k_);
		}

		public static string Substring(string theUri, int theStart)
		{
			return theUri.Substring(theStart);
		}

		/// <summary>
		/// theEnd is exclusive, so Substring("header", 1, 3) gives "ea".
		/// </summary>
		public static string Substring(string theUri, int theStart, int theEnd)
		{
			return theUri.Substring(theStart, theEnd - theStart);
		}

		public static bool EqualsIgnoreCase(string first, string second)
		{
			return CompareIgnoreCase(first, second) == 0;
		}

		public static int Compare(string first, string second)
		{
			return string.CompareOrdinal(first, second);
		}

		/// <summary>
		/// An ordinal, culture-free comparison. A null sorts before any string, and two nulls
		/// compare equal, so EqualsIgnoreCase(null, null) is true.
		/// </summary>
		public static int CompareIgnoreCase(string first, string second)
		{
			return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Unlike GetString, any failure, such as an unknown charset, gives "" instead of throwing.
		/// </summary>
		internal static string TryGetString(byte[] theBytes, string theCharset)
		{
			try
			{
				Encoding encoding = Encoding.GetEncoding(Negotiate(theCharset));
				return encoding.GetString(theBytes, 0, theBytes.Length);
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// A null or empty charset falls back to UTF-8. Otherwise the name goes through Negotiate
		/// first, and an unknown name or a decoding error is thrown again as CodedException.
		/// </summary>
		internal static string GetString(byte[] theBytes, int theOffset, int theLength, string theCharset)
		{
			try
			{
				if (theCharset == null || theCharset.Length == 0)
				{
					return GetString(theBytes, theOffset, theLength);
				}
				Encoding encoding = Encoding.GetEncoding(Negotiate(theCharset));
				return encoding.GetString(theBytes, theOffset, theLength);
			}
			catch (Exception ex)
			{
				throw new CodedException(ex);
			}
		}

		/// <summary>
		/// Matching is done on a lowercase copy, but a name that matches no alias is returned as it
		/// was passed. "UTF8" becomes "UTF-8" and "MS932" becomes "shift_jis", while "utf-8" passes
		/// through unchanged.
		/// </summary>
		protected static string Negotiate(string theCharset)
		{
			if (IsEmpty(theCharset))
				return theCharset;

			string charset = theCharset.ToLower();
			if ("utf8".Equals(charset))
				return DEFAULT_CHARSET;
			if ("euc".Equals(charset) || "eucjp".Equals(charset)
				|| "eucjpms".Equals(charset) || "eucjp-win".Equals(charset)
				|| "eucjis".Equals(charset) || "euc_jp".Equals(charset)
				|| "eucjp-ms".Equals(charset) || "euc-jp-ms".Equals(charset)
				|| "euc-jis-2004".Equals(charset) || "euc-jp-open".Equals(charset)
				|| "ujis".Equals(charset))
				return "euc-jp";
			if ("cp932".Equals(charset) || "ms932".Equals(charset)
				|| "windows-31j".Equals(charset) || "cswindows31j".Equals(charset)
				|| "sjis-win".Equals(charset) || "shift_jis-2004".Equals(charset)
				|| "jis_c6220-1969-jp".Equals(charset))
				return "shift_jis";
			if ("iso-2022-jp-1".Equals(charset) || "iso-2022-jp-2".Equals(charset)
				|| "iso-2022-jp-ms".Equals(charset) || "jis".Equals(charset)
				|| "jis-ms".Equals(charset))
				return "iso-2022-jp";
			if ("ansi_x3.110-1983".Equals(charset) || "iso-ir-99".Equals(charset)
				|| "csa_t500-1983".Equals(charset) || "naplps".Equals(charset)
				|| "csiso99naplps".Equals(charset))
				return "us-ascii";
			if ("8bit".Equals(charset))
				return "ISO-8859-1";
			if ("cp-850".Equals(charset) || "cp850".Equals(charset))
				return "cp850";
			if ("cp1252".Equals(charset) || "cp-1252".Equals(charset))
				return "windows-1252";
			if ("t.101-g2".Equals(charset) || "iso-ir-128".Equals(charset))
				return DEFAULT_CHARSET;
			return theCharset;
		}

		internal static string GetString(byte[] theBytes, string theCharset)
		{
			try
			{
				return GetString(theBytes, 0, theBytes.Length, theCharset);
			}
			catch (Exception ex)
			{
				throw new CodedException(ex);
			}
		}

		internal static string GetString(byte[] theBytes)
		{
			return GetString(theBytes, 0, theBytes.Length);
		}

		internal static Encoding DefaultEncoding()
		{
			return Encoding.UTF8;
		}

		internal static string GetString(byte[] theBytes, int theOffset, int theLength)
		{
			return DefaultEncoding().GetString(theBytes, theOffset, theLength);
		}

		internal static string GetLatin1String(byte[] theBytes)
		{
			return GetLatin1String(theBytes, 0, theBytes.Length);
		}

		/// <summary>
		/// Used for the PEM markers and HexEncode output. The WinCE branch only changes which
		/// charset name is passed to GetString.
		/// </summary>
		internal static string GetLatin1String(byte[] theBytes, int theOffset, int theLength)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				return GetString(theBytes, theOffset, theLength, WINCE_CHARSET);
			}
			return GetString(theBytes, theOffset, theLength, "ISO-8859-1");
		}

		/// <summary>
		/// One trailing zero byte is left out before decoding, so {0x41, 0x00} gives "A". Earlier
		/// zero bytes are kept.
		/// </summary>
		internal static string GetNativeString(byte[] theBytes)
		{
			if (theBytes == null || theBytes.Length <= 0 || theBytes[theBytes.Length - 1] != 0)
			{
				return GetNativeString(theBytes, 0, theBytes.Length);
			}
			return GetNativeString(theBytes, 0, theBytes.Length - 1);
		}

		internal static string GetNativeString(byte[] theBytes, int theOffset, int theLength)
		{
			return Encoding.Default.GetString(theBytes, theOffset, theLength);
		}

		/// <summary>
		/// Follows the same rules as GetString: UTF-8 when no charset is given, otherwise the
		/// negotiated name, with failures thrown as CodedException.
		/// </summary>
		internal static byte[] GetBytes(string theString, string theCharset)
		{
			try
			{
				if (theCharset == null || theCharset.Length == 0)
				{
					return GetBytes(theString);
				}
				return Encoding.GetEncoding(Negotiate(theCharset)).GetBytes(theString);
			}
			catch (Exception ex)
			{
				throw new CodedException(ex);
			}
		}

		internal static byte[] GetBytes(string theString)
		{
			return DefaultEncoding().GetBytes(theString);
		}

		internal static byte[] GetLatin1Bytes(string theString)
		{
			if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				return GetBytes(theString, WINCE_CHARSET);
			}
			return GetBytes(theString, "ISO-8859-1");
		}

		internal static byte[] GetNativeBytes(string theString)
		{
			return Encoding.Default.GetBytes(theString);
		}

		internal static string ToHexDigits(int value)
		{
			return value.ToString("X");
		}

		internal static long ParseHex(string theText)
		{
			return long.Parse(theText, NumberStyles.HexNumber);
		}

		internal static long ParseHexLong(string theText)
		{
			return long.Parse(theText, NumberStyles.HexNumber);
		}

		/// <summary>
		/// "ab" gives {'a', 'b', '\0'}.
		/// </summary>
		internal static char[] ToNullTerminatedChars(string theString)
		{
			return (theString + "\0").ToCharArray();
		}

		/// <summary>
		/// Reads two bytes big-endian and cuts them to a short, so {0xFF, 0xFE} gives -2.
		/// </summary>
		public static short ExtractPair(byte[] theByte, int offset)
		{
			return (short)ExtractQuadBits(theByte, offset, 2);
		}

		public static short ExtractPair(byte[] theBytes)
		{
			return ExtractPair(theBytes, 0);
		}

		public static int ExtractQuad(byte[] theByte, int offset)
		{
			return (int)ExtractQuadBits(theByte, offset, 4);
		}

		public static int ExtractQuad(byte[] theBytes)
		{
			return ExtractQuad(theBytes, 0);
		}

		public static long ExtractOctad(byte[] theByte, int offset)
		{
			return ExtractQuadBits(theByte, offset, 8);
		}

		public static long ExtractOctad(byte[] theBytes)
		{
			return ExtractOctad(theBytes, 0);
		}

		/// <summary>
		/// theBitCount is used as a number of bytes, one per pass. Reading stops early at the end
		/// of the array, so a short array gives a smaller number rather than an exception.
		/// </summary>
		public static long ExtractQuadBits(byte[] theByte, int offset, int theBitCount)
		{
			long result = 0;
			while (theBitCount > 0 && offset < theByte.Length)
			{
				result = result << 8 | theByte[offset++] & 0xff;
				theBitCount--;
			}
			return result;
		}

		/// <summary>
		/// Reads the range from its last byte back to its first, so {0x01, 0x02} gives 0x0201. If
		/// offset plus the count runs past the array, the loop never starts and the result is 0.
		/// </summary>
		public static long ExtractQuadBitsReverse(byte[] theByte, int offset, int theBitCount)
		{
			long result = 0;
			while (theBitCount > 0 && offset + theBitCount <= theByte.Length)
			{
				result = result << 8 | theByte[offset + theBitCount - 1] & 0xff;
				theBitCount--;
			}
			return result;
		}

		public static byte[] GetBytes(short theValue)
		{
			return GetBytes(theValue, 2);
		}

		public static byte[] GetBytes(int theValue)
		{
			return GetBytes(theValue, 4);
		}

		public static byte[] GetBytes(long theValue)
		{
			return GetBytes(theValue, 8);
		}

		/// <summary>
		/// Big-endian and sized exactly to theLength, so GetBytes(0x0102L, 3) gives {0x00, 0x01,
		/// 0x02}. serial below writes the same value least significant byte first.
		/// </summary>
		public static byte[] GetBytes(long theValue, int theLength)
		{
			byte[] bytes = new byte[theLength];
			SerialBytes(theValue, bytes, 0, theLength);
			return bytes;
		}

		public static byte[] serial(long theValue, int theLength)
		{
			byte[] bytes = new byte[theLength];
			Serial(theValue, bytes, 0, theLength);
			return bytes;
		}

		public static void SerialBytes(short theValue, byte[] theBytes, int theOffset)
		{
			SerialBytes((long)theValue, theBytes, theOffset, 2);
		}

		public static void SerialBytes(int theValue, byte[] theBytes, int theOffset)
		{
			SerialBytes((long)theValue, theBytes, theOffset, 4);
		}

		public static void SerialBytes(long theValue, byte[] theBytes, int theOffset)
		{
			SerialBytes(theValue, theBytes, theOffset, 8);
		}

		/// <summary>
		/// Fills from the last position back to offset, so the most significant kept byte comes
		/// first. Bytes that do not fit in length are dropped.
		/// </summary>
		public static void SerialBytes(long theValue, byte[] theBytes, int offset, int length)
		{
			int i = offset + length - 1;
			while (i >= offset)
			{
				theBytes[i--] = (byte)(theValue & 0xff);
				theValue >>= 8;
			}
		}

		/// <summary>
		/// Writes the least significant byte first, so Serial(0x0102, b, 0, 2) stores {0x02, 0x01}.
		/// </summary>
		public static void Serial(long value, byte[] bytes, int offset, int length)
		{
			int i = offset;
			int max = offset + length;
			while (i < max)
			{
				bytes[i++] = (byte)(value & 0xff);
				value >>= 8;
			}
		}

		public static string join(string[] strings, string separator)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < strings.Length; i++)
			{
				result.Append(strings[i] + ((i < strings.Length - 1) ? separator : ""));
			}
			return result.ToString();
		}

		public static bool IsEmpty(string theString)
		{
			return theString == null || !(theString.Length > 0);
		}

		public static string GetUUID()
		{
			return Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Guid needs exactly 16 bytes, and any other non-empty length throws ArgumentException.
		/// The text uses Guid's default lowercase, hyphenated form.
		/// </summary>
		public static string GuidToString(byte[] bytes)
		{
			return (bytes == null || bytes.Length <= 0) ? "" : new Guid(bytes).ToString();
		}

		public static byte[] GuidToBytes(string theUUID)
		{
			if (IsEmpty(theUUID))
			{
				return Rdn.ZeroLengthBytes;
			}
			return new Guid(theUUID).ToByteArray();
		}

		/// <summary>
		/// Both arrays must be non-null. The result holds the first array's bytes and then the
		/// second's.
		/// </summary>
		public static byte[] Concat(byte[] firstArray, byte[] secondArray)
		{
			byte[] concatedArray = new byte[firstArray.Length + secondArray.Length];
			HashtableProxy.r(firstArray, 0, concatedArray, 0, firstArray.Length);
			HashtableProxy.r(secondArray, 0, concatedArray, firstArray.Length, secondArray.Length);
			return concatedArray;
		}

		/// <summary>
		/// The separators around theOldData are replaced along with it, so Replace(",a,b,", "a",
		/// ",", ",x,") gives ",x,b,".
		/// </summary>
		public static string Replace(string theData, string theOldData, string theSeperator, string theNewData)
		{
			return theData.Replace(theSeperator + theOldData + theSeperator, theNewData);
		}
	}
}
