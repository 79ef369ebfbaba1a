/*
 * Static helpers that convert between bytes, integers and text. Integers are read and written as
 * big- or little-endian byte runs, bytes are shown as two-digit hex, and strings are split, joined
 * and normalized. Text is encoded or decoded under an encoding name held in mutable static fields.
 * A null or empty name sends encoding to DefaultEncoding (code page 0) and decoding to
 * FallbackEncodingName. The platform methods pick Latin-1, or an ASCII name on Windows CE.
 */
using System;
using System.Globalization;
using System.Text;

namespace Ciphers
{
    internal partial class ByteConverter : EnvironmentInfo
    {
        internal const int ModeNone = 0;
        internal const int ModeText = 1;
        internal const int ModeBinary = 2;

        internal static string Utf8Name = "UTF-8";
        internal static string DefaultEncodingName = EmptyString;
        internal static string AsciiName = "US-ASCII";
        internal static string Latin1Name = "ISO-8859-1";
        internal static string Iso2022JpName = "ISO-2022-JP";
        internal static string ShiftJisName = "SJIS";

        /// <summary>
        /// Static fields initialize in textual order, so this copies DefaultEncodingName's value
        /// once at type load; later changes to DefaultEncodingName do not reach it.
        /// </summary>
        internal static string CurrentEncodingName = DefaultEncodingName;

        /// <summary>
        /// DecodeSegment uses this for a null or empty name, and EncodePlatform uses it on Windows
        /// CE; it can be reassigned at run time.
        /// </summary>
        internal static string FallbackEncodingName = AsciiName;
        /// <summary>
        /// Computed once at type initialization through EncodePlatform, which reads Latin1Name and
        /// FallbackEncodingName. Both are declared above, so they are set by then; moving these
        /// fields earlier would hand EncodeWithName a null name, and it would use the default
        /// encoding instead.
        /// </summary>
        internal static byte[] BeginCertificateBytes = EncodePlatform("-----BEGIN CERTIFICATE-----");

        internal static byte[] EndCertificateBytes = EncodePlatform("-----END CERTIFICATE-----");
        /// <summary>
        /// Divides the tick count by 1000 and masks to the low 32 bits, so the result is never
        /// negative and stays within 0..4294967295.
        /// </summary>
        public static long UnixTimeSeconds()
        {
            return (ArrayUtil.GetTickCount() / 1000L) & 0xffffffffL;
        }
        public static string EmptyIfNullString(string text)
        {
            return text == null ? EmptyString : text;
        }
        public static byte[] NonNullBytes(byte[] bytes)
        {
            return bytes == null ? EmptyBytes : bytes;
        }

        public static string EmptyIfNullText(string text)
        {
            return text == null ? EmptyString : text;
        }

        /// <summary>
        /// Null yields EmptyBytes; any other array, even an empty one, is copied, so writing into
        /// the result does not touch the input.
        /// </summary>
        public static byte[] CopyBytes(byte[] bytes)
        {
            return bytes == null ? EmptyBytes : CloneArrayPart(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Clamps instead of throwing: offset is forced into 0..bytes.Length and length is cut to
        /// the bytes left after it. For a 5-byte array, offset 3 with length 10 copies indexes 3
        /// and 4, and offset 7 becomes 5, giving an empty array.
        /// </summary>
        public static byte[] SubArray(byte[] bytes, int offset, int length)
        {
            if (bytes == null)
            {
                return EmptyBytes;
            }

            if (offset < 0) offset = 0;
            else if (offset > bytes.Length) offset = bytes.Length;
            if (length < 0) length = 0;
            if (offset + length > bytes.Length) length = bytes.Length - offset;

            return CloneArrayPart(bytes, offset, length);
        }

        private static byte[] CloneArrayPart(byte[] bytes, int offset, int length)
        {
            byte[] newBytes = new byte[length];
            Array.Copy(
                bytes, offset,
                newBytes, 0, length
                );

            return newBytes;
        }

        internal static byte[] ToBytesDefault(string text)
        {
            return (text == null)
                ? EmptyBytes
                : EncodeDefault(text);
        }

        /// <summary>
        /// Strips every trailing carriage return and line feed, then appends exactly one
        /// NewLineString, so "abc\r\n\r\n" and "abc" both become "abc" plus one NewLineString. Text
        /// made only of line breaks gives EmptyString, as null and empty text do.
        /// </summary>
        internal static string TrimTrailingLineBreaks(string text)
        {
            if (text == null || text.Length == 0)
            {
                return EmptyString;
            }

            for (int index = text.Length - 1; index >= 0; --index)
            {
                if (text[index] != '\r' && text[index] != '\n')
                {
                    return Substring(text, 0, index + 1) + NewLineString;
                }
            }

            return EmptyString;
        }

        /// <summary>
        /// Finds a header by name, case-insensitively, and returns its value with folded
        /// continuation lines joined on. The name must open the text or follow a NewLineString, so
        /// a match in the middle of a line is ignored.
        /// </summary>
        internal static string GetHeaderValue(string headers, string name)
        {
            // Matching runs on a lowercased copy, with the name lowercased too; values are still
            // cut from the original text, which has the same offsets.
            string lowered = headers.ToLower();

            // The added ": " makes a match need the whole name followed by a colon and a space, so
            // "host" does not match a "hostname: " line.
            name = name.ToLower() + ": ";
            // The + 2 steps over the found line break to the name; a failed IndexOf gives -1 + 2 =
            // 1, which is why 1 counts as not found below.
            int start = lowered.StartsWith(name)
                ? 0
                : lowered.IndexOf(NewLineString + name) + 2;
            if (start == -1 || start == 1)
            {
                return EmptyString;
            }

            start += name.Length;

            TextBuilder stringBuilder = new TextBuilder();
            for (; ; )
            {
                int end = lowered.IndexOf(NewLineString, start);
                stringBuilder.AppendString(
                    (end == -1)
                        ? SubstringFromIndex(headers, start)
                        : Substring(headers, start, end)
                    );
                // On a folded line this leaves start on the leading space or tab, which is kept,
                // so "a" folded onto " b" yields "a b". When end is -1 the loop always breaks, so
                // the 1 computed here is never used.
                start = end + 2;
                // folded header lines continue with a space or a tab
                if (end != -1
                    && (end + 2) < headers.Length
                    && (headers[end + 2] == ' ' || headers[end + 2] == '\t'))
                {
                    continue;
                }
                break;
            }
            return stringBuilder.ToString();
        }

        #region Conversion Methods

        /// <summary>
        /// Any failure, including null, empty or out-of-range text, gives 0, so a result of 0 may
        /// come from either a real zero or bad input.
        /// </summary>
        internal static int ParseIntOrZero(string text)
        {
            try
            {
                return int.Parse(text);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Gets an int value from the specified byte array, starting at the
        /// given position, for the specified length.
        /// If the littleEndian flag is true, then little-endian mode is used to
        /// read the value (i.e. the MSB is at position offset + length-1);
        /// otherwise big-endian mode is assumed (i.e. the MSB is at position
        /// offset.
        /// </summary>
        internal static int ReadIntWithEndian(byte[] bytes, int offset, int length, bool littleEndian)
        {
            // For bytes 01 02, big-endian gives 0x0102 = 258 and little-endian 0x0201 = 513. Only
            // lengths up to 4 fit the int result, and neither branch checks the array bounds.
            int t = 0;
            if (littleEndian)
            {
                for (int i = 0; i < length; i++)
                {
                    t |= (bytes[offset++] & 0xFF) << (8 * i);
                }
            }
            else
            {
                while (length-- > 0)
                {
                    t = (t << 8) | (bytes[offset++] & 0xFF);
                }
            }
            return t;
        }

        /// <summary>
        /// Gets an int value from the specified byte array, starting at the
        /// given position, for the specified length.
        /// Big-endian mode is assumed (i.e. the MSB is at position offset.
        /// </summary>
        internal static int ReadBigEndianInt(byte[] bytes, int offset, int length)
        {
            return ReadIntWithEndian(bytes, offset, length, false);
        }

        /// <summary>
        /// Gets an long value from the specified byte array, starting at the
        /// given position, for the specified length.
        /// Big-endian mode is assumed (i.e. the MSB is at position offset.
        /// </summary>
        internal static long ReadBigEndianLong(byte[] bytes, int offset, int length)
        {
            // Same big-endian loop as the int version but with a long accumulator, so up to 8
            // bytes fit; a range past the array end throws IndexOutOfRangeException.
            long t = 0L;
            while (length-- > 0)
            {
                t = (t << 8) | (bytes[offset++] & 0xFF);
            }
            return t;
        }

        /// <summary>
        /// Zero is accepted. A negative number and a parse failure end in the same throw; the parse
        /// failure's message replaces the default one.
        /// </summary>
        internal static int ParsePositiveInt(string text)
        {
            string message = "Invalid argument: could parse a positive integer value from \"" + text + "\".";
            try
            {
                int num = int.Parse(text);
                if (num >= 0)
                {
                    return num;
                }
            }
            catch (Exception ex)
            {
                message = "Error parsing positive integer: " + ex.Message;
            }
            throw new Exception(message);
        }

        internal static int ParseIntValue(string text)
        {
            return int.Parse(text.Trim());
        }

        /// <summary>
        /// Drops leading zero bytes but keeps at least one, and writes the result least significant
        /// byte first. For 0x0102 the loop stops at length 2, giving {0x02, 0x01}; 0 gives {0x00}.
        /// A negative value keeps all four bytes because its top byte is non-zero. The unsigned
        /// shifts stop the mask and value from filling with sign bits.
        /// </summary>
        internal static byte[] IntToMinimalBytes(int value)
        {
            int length = 4;
            int mask = unchecked((int)0xFF000000);
            while (length > 1 && (value & mask) == 0)
            {
                length--;
                mask = (int)(((uint)mask) >> 8);
            }
            byte[] bytes = new byte[length];
            for (int index = 0; index < length; index++)
            {
                bytes[index] = (byte)value;
                value = (int)(((uint)value) >> 8);
            }
            return bytes;
        }

        /// <summary>
        /// Writes the low length bytes of value, most significant first, with length capped at 4.
        /// Value 0x010203 with length 2 gives {0x02, 0x03}, dropping 0x01.
        /// </summary>
        internal static byte[] IntToBytesBigEndian(int value, int length)
        {
            length = Math.Min(length, 4);
            byte[] bytes = new byte[length];
            for (int index = 0; index < length; index++)
            {
                bytes[length - (index + 1)] = (byte)(value & 255);
                value = value >> 8;
            }
            return bytes;
        }

        /// <summary>
        /// Reads big-endian, capping length at 4 and at the bytes left after offset, so offset 1
        /// with length 4 on a 3-byte array reads only the last two bytes.
        /// </summary>
        internal static int ReadIntFromRange(byte[] bytes, int offset, int length)
        {
            length = Math.Min(length, 4);
            length = Math.Min(length, bytes.Length - offset);
            int value = 0;
            for (int index = offset; index < offset + length; index++)
            {
                value = (value << 8) | (bytes[index] & 255);
            }
            return value;
        }

        /// <summary>
        /// Makes two uppercase hex characters. 0x0A gives "0A" and 0xFF gives "FF", while a longer
        /// value keeps its two leftmost digits, so 0x1A3 gives "1A". Any formatting error is
        /// rethrown as a plain Exception.
        /// </summary>
        internal static String IntToPaddedString(int value)
        {
            try
            {
                String s = IntToHex(value).ToUpper();

                if (s.Length > 2)
                {
                    // If the string is too long, limit it to the two left-most
                    // chars
                    return (Substring(s, 0, 2));
                }
                else if (s.Length < 2)
                {
                    // Too short
                    return ("0" + s);
                }
                else
                {
                    return (s);
                }
            }
            catch (Exception)
            {
                throw new Exception("Invalid argument.");
            }
        }
        #endregion

        #region t1 t2

        internal static String BytesToSpacedString(byte[] bytes)
        {
            return JoinHexBytes(bytes, " ");
        }

        /// <summary>
        /// Null gives EmptyString. Each byte is 0..255, so IntToPaddedString yields exactly two
        /// digits here, and the separator goes only between them: {0x0A, 0xFF} with " " gives "0A
        /// FF".
        /// </summary>
        internal static String JoinHexBytes(byte[] bytes, string separator)
        {
            if (bytes == null)
                return EmptyString;

            StringBuilder sb = new StringBuilder();
            int index = 0;
            while (index < bytes.Length)
            {
                sb.Append(IntToPaddedString(bytes[index]));

                if (index < bytes.Length - 1)
                    sb.Append(separator);

                index++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Two nulls count as equal; a single null is unequal to anything, even an empty array.
        /// </summary>
        internal static bool ArraysEqual(byte[] first, byte[] second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (first.Length != second.Length)
                return false;

            for (int i = 0; i < first.Length; i++)
                if (first[i] != second[i])
                    return false;

            return true;
        }
        /// <summary>
        /// Each \n, \r, \r\n or \n\r becomes one \r\n. A run of spaces and tabs becomes one space,
        /// and spaces at the start of the text or of a line are dropped. A space just before a line
        /// break is kept. For example, "a \t b\n\n  c" gives "a b\r\n\r\nc".
        /// </summary>
        internal static String CollapseWhitespace(String str)
        {
            StringBuilder sb = new StringBuilder();
            char lastch = '\0';
            char ch = '\0';
            for (int i = 0; i < str.Length; i++)
            {
                ch = str[i];
                switch (ch)
                {
                    case '\n':
                        // Resetting lastch after a merged pair lets the next \r or \n start a new
                        // break, so \r\n\r\n gives two breaks.
                        if (lastch == '\r')
                        {
                            lastch = '\0';
                            continue;
                        }
                        sb.Append("\r\n");
                        break;
                    case '\r':
                        if (lastch == '\n')
                        {
                            lastch = '\0';
                            continue;
                        }
                        sb.Append("\r\n");
                        break;
                    case '\t':
                    case ' ':
                        switch (lastch)
                        {
                            case '\n':
                            case '\r':
                            case '\0':
                                // append nothing
                                break;
                            default:
                                sb.Append(' ');
                                break;
                        }
                        lastch = '\0';
                        continue;
                    default:
                        sb.Append(ch);
                        break;
                }
                lastch = ch;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds the gap up to the next multiple: 10 with multiple 4 gives 10 + (4 - 2) = 12. A
        /// value that is already a multiple still gains a full step, so 8 gives 12. A multiple of 0
        /// throws DivideByZeroException.
        /// </summary>
        public static int RoundUpToMultiple(int value, int multiple)
        {
            int result = value + (multiple - value % multiple);
            return result;
        }

        public static string JoinWithSeparator(string separator, string[] parts)
        {
            return JoinRange(separator, parts, 0, parts != null ? parts.Length : 0);
        }

        public static string JoinRange(string separator, string[] parts, int start, int end)
        {
            if (parts == null)
            {
                return EmptyString;
            }

            // end is cut to the array length. Any start other than 0 also puts
            // a separator before the first item.
            end = Math.Min(end, parts.Length);

            TextBuilder builder = new TextBuilder();
            while (start < end)
            {
                if (start != 0)
                {
                    builder.AppendString(separator);
                }
                builder.AppendString(parts[start]);
                ++start;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Splits on any single character of separators, not on the whole string. With ",", the
        /// text "a,,b" gives {"a", "b"}, or {"a", "", "b"} with keepEmpty. A leading separator
        /// likewise makes an empty first token.
        /// </summary>
        public static string[] SplitString(string text, string separators, bool trim, bool keepEmpty)
        {
            if (text == null || text.Length == 0)
            {
                return new string[0];
            }

            char[] chars = text.ToCharArray();
            // separators must not be null. An empty separators string leaves the whole text as at
            // most one token.
            char[] separatorChars = separators.ToCharArray();

            ObjectList parts = new ObjectList();

            int tokenStart = 0;
            for (int i = 0; i < chars.Length; ++i)
            {
                for (int j = 0; j < separatorChars.Length; ++j)
                {
                    if (chars[i] != separatorChars[j])
                    {
                        continue;
                    }

                    AddToken(parts, text, chars, tokenStart, i, trim, keepEmpty);

                    tokenStart = i + 1;
                    break;
                }
            }

            // The trailing token is trimmed and checked like the others, and a text ending
            // in a separator adds nothing here.
            if (tokenStart < text.Length)
            {
                AddToken(parts, text, chars, tokenStart, text.Length, trim, keepEmpty);
            }

            return (string[])parts.ToArray(typeof(string));
        }

        /// <summary>
        /// With trim set, whitespace is removed from both ends before the empty test, so a token of
        /// only spaces counts as empty and is dropped unless keepEmpty is set.
        /// </summary>
        private static void AddToken(ObjectList parts, string text, char[] chars, int start, int end, bool trim, bool keepEmpty)
        {
            if (trim)
            {
                while (start < end && char.IsWhiteSpace(chars[start]))
                {
                    ++start;
                }
                while (start < end && char.IsWhiteSpace(chars[end - 1]))
                {
                    --end;
                }
            }

            if (!(start == end && !keepEmpty))
            {
                parts.Add(Substring(text, start, end));
            }
        }
        public static string[] SplitStringSimple(string text, string separators, bool trim)
        {
            return SplitString(text, separators, trim, false);
        }

        /// <summary>
        /// Each character of separators ends a token; tokens are not trimmed, and empty ones are
        /// dropped.
        /// </summary>
        public static string[] SplitByString(string text, string separators)
        {
            return SplitStringSimple(text, separators, false);
        }

        /// <summary>
        /// Calls value.Equals on each item, so value must not be null; returns the first matching
        /// index, or -1.
        /// </summary>
        public static int IndexOfObject(object[] items, object value)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (value.Equals(items[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        public static bool ContainsObject(object[] items, object value)
        {
            return IndexOfObject(items, value) >= 0;
        }

        public static bool ContainsBoth(object[] first, object[] second, object value)
        {
            return ContainsObject(first, value) && ContainsObject(second, value);
        }

        public static string SplitLeadingChar(string text)
        {
            return Substring(text, 0, 1).ToUpper() + SubstringFromIndex(text, 1);
        }
        public static long ParseDecimalLong(string text)
        {
            return ParseLongRadix(text, 10);
        }

        /// <summary>
        /// Only radix 16 changes the parse, to NumberStyles.HexNumber, which accepts no 0x prefix
        /// or sign; every other radix parses as a plain decimal integer.
        /// </summary>
        public static long ParseLongRadix(string text, int radix)
        {
            return long.Parse(text, (radix == 16) ? NumberStyles.HexNumber : NumberStyles.Integer);
        }

        public static char CharAt(TextBuilder builder, int index)
        {
            return builder.GetCharAt(index);
        }
        public static string SubstringRange(TextBuilder builder, int start, int end)
        {
            return builder.Substring(start, end - start);
        }

        public static string SubstringFrom(TextBuilder builder, int start)
        {
            return SubstringRange(builder, start, builder.Length);
        }
        public static string SubstringFromIndex(string text, int start)
        {
            return text.Substring(start);
        }
        public static bool EqualsIgnoreCase(string first, string second)
        {
            return CompareIgnoreCase(first, second) == 0;
        }
        /// <summary>
        /// This comparison follows the current culture's rules, while CompareIgnoreCase and
        /// EqualsIgnoreCase compare ordinally, ignoring case.
        /// </summary>
        public static int CompareText(string first, string second)
        {
            return string.Compare(first, second);
        }
        public static int CompareIgnoreCase(string first, string second)
        {
            return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// A null or empty name falls back to FallbackEncodingName, read at each call, whereas
        /// EncodeWithName uses DefaultEncoding for the same name.
        /// </summary>
        internal static string DecodeSegment(byte[] bytes, int offset, int count, string encodingName)
        {
            if (encodingName != null && encodingName.Length != 0)
            {
                return Encoding.GetEncoding(encodingName).GetString(bytes, offset, count);
            }

            return Encoding.GetEncoding(FallbackEncodingName).GetString(bytes, offset, count);
        }
        internal static string DecodeWithName(byte[] bytes, string encodingName)
        {
            return DecodeSegment(bytes, 0, bytes.Length, encodingName);
        }
        internal static string DecodeDefault(byte[] bytes)
        {
            return GetStringDefault(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Code page 0 asks .NET for its default encoding, which depends on the runtime and system,
        /// so EncodeDefault's bytes can differ between them.
        /// </summary>
        internal static Encoding DefaultEncoding()
        {
            return Encoding.GetEncoding(0);
        }
        internal static string GetStringDefault(byte[] bytes, int offset, int count)
        {
            return DefaultEncoding().GetString(bytes, offset, count);
        }
        internal static string DecodeDefaultPlatform(byte[] bytes)
        {
            return DecodeByPlatform(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Latin-1 maps each byte 0..255 to the same code point, so every byte decodes to one
        /// character; Windows CE uses US-ASCII instead.
        /// </summary>
        internal static string DecodeByPlatform(byte[] bytes, int offset, int count)
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return DecodeSegment(bytes, offset, count, AsciiName);
            }

            return DecodeSegment(bytes, offset, count, Latin1Name);
        }
        /// <summary>
        /// Drops exactly one trailing zero byte before ASCII decoding; any zeros before it stay in
        /// the string.
        /// </summary>
        internal static string DecodeNullTerminated(byte[] bytes)
        {
            if (bytes != null
                && bytes.Length > 0
                && bytes[bytes.Length - 1] == 0)
            {
                return DecodeRange(bytes, 0, bytes.Length - 1);
            }

            return DecodeRange(bytes, 0, bytes.Length);
        }
        internal static string DecodeRange(byte[] bytes, int offset, int count)
        {
            return Encoding.ASCII.GetString(bytes, offset, count);
        }
        internal static byte[] EncodeWithName(string text, string encodingName)
        {
            if (encodingName == null || encodingName.Length == 0)
            {
                return EncodeDefault(text);
            }

            return Encoding.GetEncoding(encodingName).GetBytes(text);
        }
        internal static byte[] EncodeDefault(string text)
        {
            return DefaultEncoding().GetBytes(text);
        }
        /// <summary>
        /// Matches DecodeByPlatform, except that Windows CE uses FallbackEncodingName, which is
        /// US-ASCII unless reassigned.
        /// </summary>
        internal static byte[] EncodePlatform(string text)
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                return EncodeWithName(text, FallbackEncodingName);
            }

            return EncodeWithName(text, Latin1Name);
        }
        internal static byte[] EncodeNamed(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }
        internal static String IntToHex(int value)
        {
            return value.ToString("X");
        }
        /// <summary>
        /// Convert.ToInt64 with base 16 accepts an optional 0x prefix, which the HexNumber style in
        /// ParseHexValue rejects.
        /// </summary>
        internal static long ParseHexLong(string text)
        {
            return Convert.ToInt64(text, 16);
        }
        internal static long ParseHexValue(string text)
        {
            return long.Parse(text, NumberStyles.HexNumber);
        }
        /// <summary>
        /// Appends a '\0' terminator, so the array is one longer than the text; null text gives a
        /// single '\0'.
        /// </summary>
        internal static char[] ToCharArray(string text)
        {
            return (text + "\0").ToCharArray();
        }
        /// <summary>
        /// The cast keeps the low 16 bits of the long, so bytes FF FF read as -1.
        /// </summary>
        public static short ReadInt16At(byte[] bytes, int offset)
        {
            return (short)ReadBigEndian(bytes, offset, 2);
        }
        public static short ReadInt16(byte[] bytes)
        {
            return ReadInt16At(bytes, 0);
        }
        public static int ReadInt32At(byte[] bytes, int offset)
        {
            return (int)ReadBigEndian(bytes, offset, 4);
        }
        public static int ReadInt32(byte[] bytes)
        {
            return ReadInt32At(bytes, 0);
        }
        public static long ReadInt64At(byte[] bytes, int offset)
        {
            return ReadBigEndian(bytes, offset, 8);
        }
        public static long ReadInt64(byte[] bytes)
        {
            return ReadInt64At(bytes, 0);
        }
        /// <summary>
        /// Stops at the array end instead of throwing. On {0x01, 0x02}, offset 1 with count 4 reads
        /// one byte and returns 2, and an offset at or past the end returns 0.
        /// </summary>
        public static long ReadBigEndian(byte[] bytes, int offset, int count)
        {
            long v = 0;
            while (count > 0 && offset < bytes.Length)
            {
                v = (v << 8) | (bytes[offset++] & 0xFF);
                count--;
            }
            return v;
        }
        /// <summary>
        /// Reads from the highest byte of the range down, so {0x01, 0x02} with offset 0 and count 2
        /// gives 0x0201 = 513. The bound is tested with the full count first, so a range running
        /// past the array end reads nothing and returns 0.
        /// </summary>
        public static long ReadLittleEndian(byte[] bytes, int offset, int count)
        {
            long v = 0;
            while (count > 0 && (offset + count) <= bytes.Length)
            {
                v = (v << 8) | (bytes[offset + count - 1] & 0xFF);
                count--;
            }
            return v;
        }
        public static byte[] GetBytesInt16(short value)
        {
            return GetBytesBigEndian(value, 2);
        }
        public static byte[] GetBytesInt32(int value)
        {
            return GetBytesBigEndian(value, 4);
        }
        public static byte[] GetBytesInt64(long value)
        {
            return GetBytesBigEndian(value, 8);
        }
        public static byte[] GetBytesBigEndian(long value, int count)
        {
            byte[] bytes = new byte[count];
            WriteBigEndian(value, bytes, 0, count);
            return bytes;
        }
        public static byte[] GetBytesLittleEndian(long value, int count)
        {
            byte[] bytes = new byte[count];
            WriteLittleEndian(value, bytes, 0, count);
            return bytes;
        }
        public static void WriteInt16(short value, byte[] buffer, int offset)
        {
            WriteBigEndian(value, buffer, offset, 2);
        }
        public static void WriteInt32(int value, byte[] buffer, int offset)
        {
            WriteBigEndian(value, buffer, offset, 4);
        }
        public static void WriteInt64(long value, byte[] buffer, int offset)
        {
            WriteBigEndian(value, buffer, offset, 8);
        }
        /// <summary>
        /// Fills from the last byte backward with the low byte of value, so 0x0102 with count 2
        /// writes {0x01, 0x02}. With a count over 8, the leading bytes repeat the sign, 0x00 or
        /// 0xFF, because &gt;&gt;= on a long is an arithmetic shift.
        /// </summary>
        public static void WriteBigEndian(long value, byte[] buffer, int offset, int count)
        {
            for (int j = offset + count - 1; j >= offset; --j)
            {
                buffer[j] = (byte)(value & 0xff);
                value >>= 8;
            }
        }

        /// <summary>
        /// Fills forward from offset, low byte first, so 0x0102 with count 2 writes {0x02, 0x01}.
        /// </summary>
        public static void WriteLittleEndian(long value, byte[] buffer, int offset, int count)
        {
            for (int i = offset, j = offset + count - 1; i <= j; ++i)
            {
                buffer[i] = (byte)(value & 0xff);
                value >>= 8;
            }
        }
        /// <summary>
        /// The separator goes only between items. A null item contributes nothing but the separator
        /// after it, because concatenating null yields the other operand. A null array throws.
        /// </summary>
        public static string JoinStrings(string[] parts, string separator)
        {
            TextBuilder sb = new TextBuilder();
            for (int i = 0; i < parts.Length; ++i)
            {
                sb.AppendString(parts[i] + ((i < parts.Length - 1)
                    ? separator : ""));
            }
            return sb.ToString();
        }
        #endregion
    }
}
