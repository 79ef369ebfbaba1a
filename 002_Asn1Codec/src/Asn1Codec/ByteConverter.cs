/*
 * Converts between strings, byte arrays and integers: it reads and writes big- and little-endian
 * integers of a chosen width, renders bytes as hex, splits and joins strings, and reshapes
 * header-style text. Text encoding goes through a few shared paths. EncodeWithName and
 * DecodeWithEncodingName look up a named Encoding. ReadSchemaColumns supplies the code-page-0
 * default that EncodeDefault, DecodeDefaultRange and TextBuilder's byte appends all use. The
 * system-charset pair picks ASCII on Windows CE and Latin-1 elsewhere. Substring helpers take an
 * exclusive end index rather than a length, and the null-tolerant helpers return
 * EnvironmentConstants' empty values instead of null.
 */
using System;
using System.Globalization;
using System.Text;

namespace Asn1Codec
{
	/// <summary>
	/// Inherits EnvironmentConstants, whose EmptyString, EmptyBytes and NewLine the helpers below
	/// return or append.
	/// </summary>
	public class ByteConverter : EnvironmentConstants
	{
        /**
         * <summary>Get the current time in seconds, truncated to 32 bits.</summary>
         *
         */
        public static long UnixTimeSeconds()
        {
            // TicksToTime's result is divided by 1000 and then masked with 0xffffffff, so only the
            // low 32 bits survive and the value is never negative.
            long t = ((PathUtil.TicksToTime(System.DateTime.UtcNow.Ticks) / 1000L) & 0xffffffffL);
            return t;
        }

        internal const int ModeNone = 0;
        internal const int ModeFirst = 1;
        internal const int ModeSecond = 2;
        internal static string Utf8EncodingName = "UTF-8";
        internal static string DefaultEncodingName = EnvironmentConstants.EmptyString;
        /// <summary>
        /// Copies the reference DefaultEncodingName holds when the type initializes; assigning
        /// either field later leaves the other unchanged.
        /// </summary>
        internal static string FallbackEncodingName = DefaultEncodingName;
        internal static string AsciiEncodingName = "US-ASCII";
        internal static string Latin1EncodingName = "ISO-8859-1";
        /// <summary>
        /// This is the fallback name DecodeWithEncodingName uses when it is given a null or empty
        /// encoding name.
        /// </summary>
        internal static string DefaultAsciiName = AsciiEncodingName;
        internal static string Iso2022JpEncodingName = "ISO-2022-JP";
        internal static string ShiftJisEncodingName = "SJIS";
        /// <summary>
        /// Static initializers run in textual order, so these markers must stay below the
        /// encoding-name fields that EncodeSystemCharset reads; above them the names would still be
        /// null and EncodeWithName would fall back to the default encoding.
        /// </summary>
        internal static byte[] BeginCertificateMarker = EncodeSystemCharset("-----BEGIN CERTIFICATE-----");
        internal static byte[] EndCertificateMarker = EncodeSystemCharset("-----END CERTIFICATE-----");

        public static string NullToEmptyString(string value)
        {
            return (value == null) ? EnvironmentConstants.EmptyString : value;
        }

        public static byte[] NullToEmptyBytes(byte[] value)
        {
            return (value == null) ? EnvironmentConstants.EmptyBytes : value;
        }

        public static string NullToEmptyText(string value)
        {
            return (value == null) ? EnvironmentConstants.EmptyString : value;
        }
        /// <summary>
        /// Returns a new array for non-null input, so the caller can change the copy without
        /// touching the original.
        /// </summary>
        public static byte[] CopyBytesOrEmpty(byte[] value)
        {
            return (value == null) ? EnvironmentConstants.EmptyBytes : CopyRange(value, 0, value.Length);
        }
        /// <summary>
        /// Clamps rather than throws: the index is pulled into 0..Length and the length into what
        /// remains. For a 5-byte array, index 3 and length 10 give bytes 3 and 4, and index -2
        /// starts at 0.
        /// </summary>
        public static byte[] SafeSubArray(byte[] bytes, int index, int length)
        {
            if (bytes == null) return EnvironmentConstants.EmptyBytes;
            if (index < 0) index = 0;
            else if (index > bytes.Length) index = bytes.Length;
            if (length < 0) length = 0;
            if (index + length > bytes.Length)
                length = bytes.Length - index;

            return CopyRange(bytes, index, length);
        }
        /// <summary>
        /// Array.Copy throws on an out-of-range index or length, so both callers pass a range that
        /// fits first.
        /// </summary>
        private static byte[] CopyRange(byte[] bytes, int index, int length)
        {
            byte[] aBytes = new byte[length];
            Array.Copy(bytes, index, aBytes, 0, length);
            return aBytes;
        }
        internal static byte[] StringToBytes(string s)
        {
            return (s == null) ? EnvironmentConstants.EmptyBytes : EncodeDefault(s);
        }

        /**
         * <summary>
         * Strips trailing carriage returns and line feeds and ends the text with a
         * single line break. Returns an empty string if nothing else is left.
         * </summary>
         */
        internal static string TrimLineEnding(string value)
        {
            if (value == null || value.Length == 0) return EnvironmentConstants.EmptyString;
            // Walks back over every trailing CR and LF: for "ab" followed by CR LF CR LF, i stops
            // at index 1 and the result is "ab" plus one NewLine. Text of only line breaks leaves
            // i at -1.
            int i = value.Length - 1;

            while (i >= 0 && (value[i] == '\r' || value[i] == '\n'))
                --i;

            if (i < 0)
                return EnvironmentConstants.EmptyString;

            return Substring(value, 0, i + 1) + EnvironmentConstants.NewLine;
        }

        /**
         * <summary>
         * Returns the value of the header <c>key</c>, joining continuation lines
         * that begin with a space or a tab.
         * </summary>
         */
        internal static string UnfoldHeaderLines(string s, string key)
        {
            string text = MelmeTro.includes.infoModal_rst.GetPathPart<string>(s, 765, 714);
            string begin = key + ": ";
            // IndexOf gives -1 when the key does not follow a line break, so after adding 2 the
            // start is 1, and the check below treats 1 as not found. The +2 steps over a
            // two-character line break.
            int start = MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(text, begin, 34, 10)
                ? 0 : text.IndexOf(EnvironmentConstants.NewLine + begin) + 2;
            if (start == -1 || start == 1)
                return EnvironmentConstants.EmptyString;

            start += begin.Length;
            TextBuilder value = new TextBuilder();
            int end;
            // Each pass appends one line without its break, and start then points at the next
            // line's first character, so a continuation line keeps its leading space or tab. With
            // a two-character NewLine, "Subject: a", break, " b" yields "a b".
            do
            {
                end = text.IndexOf(EnvironmentConstants.NewLine, start);
                value.Append((end == -1) ? SubstringFrom(s, start) : Substring(s, start, end));
                start = end + 2;
            }
            while (end != -1 && end + 2 < s.Length && (s[end + 2] == ' ' || s[end + 2] == '\t'));

            return value.ToString();
        }
        internal static int ParseIntOrZero(string s)
        {
            // Any failure, including null, non-numeric or out-of-range text, yields 0, the same
            // result as a parsed zero.
            try
            {
                return int.Parse(s);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Combines octets bytes from ii into an int. With intelOrder the first byte is least
        /// significant: bytes 12 34 give 0x3412, otherwise 0x1234. ii advances only in this
        /// method's copy.
        /// </summary>
        internal static int ReadIntEndian(byte[] buffer, int ii, int octets, bool intelOrder)
        {
            int value = 0;
            if (intelOrder)
            {
                for (int i = 0; i < octets; i++)
                    value |= (buffer[ii++] & 0xFF) << (8 * i);
            }
            else
            {
                while (octets-- > 0)
                    value = (value << 8) | (buffer[ii++] & 0xFF);
            }

            return value;
        }
        internal static int ReadIntLittleEndian(byte[] buffer, int ii, int octets)
        {
            return ReadIntEndian(buffer, ii, octets, true);
        }
        /// <summary>
        /// Big-endian like ReadIntEndian but into a long, so up to eight octets fit; each byte is
        /// masked to 0..255 before it is shifted in.
        /// </summary>
        internal static long ReadLongBigEndian(byte[] buffer, int ii, int octets)
        {
            long value = 0L;
            while (octets-- > 0)
                value = (value << 8) | (buffer[ii++] & 0xFF);

            return value;
        }
        /// <summary>
        /// Zero is accepted. A negative number throws with the first message, and text that fails
        /// to parse throws with the parser's message instead.
        /// </summary>
        internal static int ParsePositiveInt(string s)
        {
            string message = "Invalid argument: could parse a positive integer value from \"" + s + "\".";

            try
            {
                int aInt = int.Parse(s);
                if (aInt >= 0)
                    return aInt;
            }
            catch (Exception e)
            {
                message = "Error parsing positive integer: " + e.Message;
            }

            throw new Exception(message);
        }
        internal static int ParseIntValue(string s)
        {
            int aInt;

            aInt = int.Parse(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(s, 433, 'Ǔ'));

            return aInt;
        }
        /// <summary>
        /// Finds how many bytes, 1 to 4, the value needs by testing the top byte, then the next,
        /// stopping at the first non-zero one, so 0 still yields one byte. Bytes come out least
        /// significant first: 0x1234 gives i = 2 and the array 34 12. A negative value keeps all
        /// four bytes.
        /// </summary>
        internal static byte[] EncodeIntMinimal(int value)
        {
            int i = 4;
            uint mask = 0xFF000000u;
            while (i > 1 && (mask & value) == 0)
            {
                i--;
                mask >>= 8;
            }

            byte[] aBytes = new byte[i];
            for (int j = 0; j < i; j++)
            {
                aBytes[j] = (byte)(value);
                value >>= 8;
            }

            return aBytes;
        }
        /// <summary>
        /// Writes the low octets bytes, most significant first, into at most four bytes: 0x010203
        /// with 3 gives 01 02 03, and with 2 gives 02 03.
        /// </summary>
        internal static byte[] IntToBytesBigEndian(int value, int octets)
        {
            octets = Math.Min(octets, 4);
            byte[] aBytes = new byte[octets];
            int i = 0;
            while (i < octets)
            {
                aBytes[octets - i++ -1] = (byte)(value & 0xff);
                value >>= 8;
            }

            return aBytes;
        }
        internal static int ReadBigEndianInt(byte[] binary, int offset, int length)
        {
            // Length is capped at 4 and at the bytes left after offset. From bytes AB CD at offset
            // 1 with length 4, only CD is read, giving 0xCD.
            length = Math.Min(length, 4);
            length = Math.Min(length, binary.Length - offset);

            int aRetVal = 0;
            for (int i = offset; i < offset + length; i++)
                aRetVal = (aRetVal << 8) | (binary[i] & 0xff);

            return aRetVal;
        }
        internal static string IntToTwoDigitText(int inInt)
        {
            string aStr;
            try
            {
                // The text is forced to exactly two characters: one character gets a leading 0,
                // and longer text keeps only its first two. Any exception becomes a plain
                // Exception with a generic message.
                aStr = MelmeTro.unauth_rst.NormalizeName<string>(FormatIntValue(inInt), 820, 866);
                if (aStr.Length > 2)
                    return Substring(aStr, 0, 2);
                if (aStr.Length < 2)
                    return "0" + aStr;
            }
            catch (Exception)
            {
                throw new Exception("Invalid argument.");
            }

            return aStr;
        }

        /**
        * <summary>Convert a byte array to a String of hex digits.</summary>
        **/
        internal static string BytesToHexSpaced(byte[] arr)
        {
            return BytesToHexJoined(arr, " ");
        }

        /**
         * <summary>Convert a byte array to a String of hex digits.</summary>
         **/
        internal static string BytesToHexJoined(byte[] arr, string sep)
        {
            // Each byte passes through IntToTwoDigitText, so each one takes two characters. The
            // separator goes only between bytes, and an empty array gives an empty string.
            if (arr == null)
                return EnvironmentConstants.EmptyString;
            TextBuilder aStr = new TextBuilder();
            for (int i = 0; i < arr.Length; i++)
            {
                aStr.Append(IntToTwoDigitText(arr[i]));
                if (i < arr.Length - 1)
                    aStr.Append(sep);
            }
            return aStr.ToString();
        }
        internal static bool BytesEqual(byte[] na, byte[] ba)
        {
            // Two null arrays count as equal. One null array, or a length difference, is unequal;
            // otherwise bytes are compared in order up to the first difference.
            if ((na != null) || (ba != null))
            { 
                if ((na == null) || (ba == null) || (na.Length != ba.Length))
                    return false;

                for (int i = 0; i < na.Length; i++)
                {
                    if (na[i] != ba[i])
                        return false;
                }
            }
            return true;
        }

        /**
         * <summary>
         * Collapses runs of spaces and tabs into one space and turns each line
         * break into a carriage return and line feed.
         * </summary>
         **/
        internal static string NormalizeWhitespace(string s)
        {
            TextBuilder buffer = new TextBuilder();
            // ignore holds the last character kept, or '\0' at the start and after whitespace.
            char ignore = '\0';
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                switch (c)
                {
                    // CR LF and LF CR each count as one break: the second character of the pair is
                    // skipped and ignore is cleared. "a", CR LF CR LF, "b" therefore gives two CR
                    // LF pairs, and LF LF also gives two.
                    case '\n':
                        if (ignore == '\r')
                        {
                            ignore = '\0';
                            continue;
                        }
                        buffer.Append("\r\n");
                        break;
                    case '\r':
                        if (ignore == '\n')
                        {
                            ignore = '\0';
                            continue;
                        }
                        buffer.Append("\r\n");
                        break;
                    case '\t':
                    case ' ':
                        // A space or tab is written only right after an ordinary character, so
                        // runs collapse to one space and whitespace at the start or after a line
                        // break is dropped.
                        if (ignore != '\n' && ignore != '\r' && ignore != '\0')
                            buffer.Append(' ');
                        ignore = '\0';
                        continue;
                    default:
                        buffer.Append(c);
                        break;
                }
                ignore = c;
            }

            return buffer.ToString();
        }
        public static int RoundUpToMultiple(int position, int multiple)
        {
            // Adds the distance to the next multiple: 10 and 4 give 10 + (4 - 2) = 12. An exact
            // multiple moves on by a whole step, so 8 and 4 give 12. A multiple of 0 throws
            // DivideByZeroException.
            return position + (multiple - position % multiple);
        }

        /**
         * <summary>
         * Return a string with delimiter inserted in between each element of
         * the given string array. If there's no element in the array, then it
         * returns an empty string.
         * </summary>
         */
        public static string JoinStrings(string delim, string[] array)
        {
            return JoinStringsRange(delim, array, 0, array != null ? array.Length : 0);
        }

        public static string JoinStringsRange(string delim, string[] array, int start, int end)
        {
            if (array == null)
            {
                return EnvironmentConstants.EmptyString;
            }

            // end is capped at the array length. The delimiter goes before each element whose
            // array index is above zero, and a null element appends nothing.
            end = Math.Min(end, array.Length);
            TextBuilder sb = new TextBuilder();
            for (; start < end; start++)
            {
                if (start > 0)
                {
                    sb.Append(delim);
                }
                sb.Append(array[start]);
            }
            return sb.ToString();
        }

        public static string[] SplitString(string value, string delim, bool trim, bool keepEmpty)
        {
            if (value == null || value.Length == 0)
            {
                return new string[0];
            }

            // Each character of delim is a separator on its own, so "," and ";" together split
            // "a,b;c" into three parts. Without keepEmpty, "a,,b" split on "," gives only a and b.
            // A null delim throws here.
            char[] cs = value.ToCharArray();
            char[] dels = delim.ToCharArray();

            ObjectStack2 v = new ObjectStack2();

            int aStart = 0;

            for (int i = 0; i < cs.Length; i++)
            {
                for (int j = 0; j < dels.Length; j++)
                {
                    if (cs[i] != dels[j])
                        continue;

                    int aBegin = aStart;
                    int aFinish = i;
                    if (trim)
                    {
                        // Trimming drops leading and trailing characters for which
                        // EcCurve.IsValidCharacter holds, stopping when the part becomes empty.
                        while (aBegin < aFinish && EcCurve.IsValidCharacter(cs[aBegin], 646, '˔'))
                            ++aBegin;
                        while (aBegin < aFinish && EcCurve.IsValidCharacter(cs[aFinish - 1], 616, 'Ⱥ'))
                            --aFinish;
                    }

                    if (aBegin != aFinish || keepEmpty)
                        v.Add(Substring(value, aBegin, aFinish));
                    // aStart moves past the separator, and break ends the inner loop so a
                    // character listed twice in delim is handled once.
                    aStart = i + 1;
                    break;
                }
            }

            // The text after the last delimiter is trimmed and checked like the others, and a
            // trailing delimiter adds no empty element even with keepEmpty.
            if (aStart < value.Length)
            {
                int aBegin = aStart, aFinish = cs.Length;
                while (trim && aBegin < aFinish && EcCurve.IsValidCharacter(cs[aBegin], 646, '˔'))
                    ++aBegin;
                while (trim && aBegin < aFinish && EcCurve.IsValidCharacter(cs[aFinish - 1], 616, 'Ⱥ'))
                    --aFinish;
                if (aBegin != aFinish || keepEmpty)
                    v.Add(Substring(value, aBegin, aFinish));
            }
            return (string[])v.ToArray(typeof(string));
        }

        public static string[] SplitSimple(string value, string delim, bool trim)
        {
            return SplitString(value, delim, trim, false);
        }

        public static string[] SplitOnSeparator(string value, string delim)
        {
            return SplitSimple(value, delim, false);
        }

        /**
         * <summary>
         * Returns the index of an object in an array, or -1 if it is not there.
         * </summary>
         */
        public static int IndexOfObject(object[] array, object obj)
        {
            for (var iii = 0; iii < array.Length; iii++)
            {
                // Equality comes from ValuesEqual with obj first, and the first matching index is
                // returned.
                if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(obj, array[iii], 824, 839))
                    return iii;
            }
            return -1;
        }

        public static bool ContainsObject(object[] array, object obj)
        {
            return IndexOfObject(array, obj) >= 0;
        }

        /**
         * <summary>
         * Returns true if both arrays contain the given object; otherwise false.
         * </summary>
         */
        public static bool ContainsInBoth(object[] array1, object[] array2, object obj)
        {
            return ContainsObject(array1, obj) && ContainsObject(array2, obj);
        }
        public static string SwapFirstChar(string s)
        {
            string first = Substring(s, 0, 1);
            // Only the first character goes through NormalizeName; the rest of s is appended
            // unchanged.
            return MelmeTro.unauth_rst.NormalizeName<string>(first, 811, 893) + SubstringFrom(s, 1);
        }
        public static long ParseLongTail(string s)
        {
            return ParseLongWithRadix(s, 10);
        }
        public static long ParseLongWithRadix(string s, int radix)
        {
            // Only radix 16 selects hex; every other radix, such as 8 or 2, is read as decimal.
            // HexNumber accepts no sign and no 0x prefix.
            return long.Parse(s, radix == 16 ? NumberStyles.HexNumber : NumberStyles.Integer);
        }

        public static char CharAt(TextBuilder string0, int index)
        {
            return string0.GetCharAt(index);
        }

        public static string SubstringOfBuilder(TextBuilder string0, int beginIndex, int endIndex)
        {
            // Converts the exclusive endIndex into the length SubstringBetween expects.
            return string0.SubstringBetween(beginIndex, endIndex - beginIndex);
        }

        public static string SuffixOfBuilder(TextBuilder string0, int beginIndex)
        {
            return SubstringOfBuilder(string0, beginIndex, string0.Length);
        }

        public static string SubstringFrom(string string0, int beginIndex)
        {
            return string0.Substring(beginIndex);
        }

        public static string Substring(string string0, int beginIndex, int endIndex)
        {
            // endIndex is exclusive: Substring("header", 1, 3) gives "ea".
            return string0.Substring(beginIndex, endIndex - beginIndex);
        }
        public static bool EqualsOrdinalIgnoreCase(string first, string second)
        {
            return CompareOrdinalIgnoreCase(first, second) == 0;
        }
        public static int IndexOfText(string value, string text)
        {
            return value.IndexOf(text);
        }
        public static int CompareOrdinalIgnoreCase(string first, string second)
        {
            // String.Compare ranks null before any string and treats two nulls as equal, so
            // EqualsOrdinalIgnoreCase(null, null) is true.
            return String.Compare(first, second, StringComparison.OrdinalIgnoreCase);
        }
        internal static string DecodeWithEncodingName(byte[] bytes, int index, int length, string encoding)
        {
            // A null or empty name falls back to DefaultAsciiName, and GetEncoding throws for a
            // name it does not know.
            if (encoding == null || encoding.Length == 0)
                encoding = DefaultAsciiName;
            Encoding aEnc = Encoding.GetEncoding(encoding);
            return aEnc.GetString(bytes, index, length);
        }
        internal static string DecodeWithNamedEncoding(byte[] bytes, string encoding)
        {
            return DecodeWithEncodingName(bytes, 0, bytes.Length, encoding);
        }
        internal static string DecodeDefault(byte[] ab)
        {
            return DecodeDefaultRange(ab, 0, ab.Length);
        }
        internal static Encoding ReadSchemaColumns()
        {
            // Code page 0 asks Encoding.GetEncoding for the platform's default encoding.
            return Encoding.GetEncoding(0);
        }
        internal static string DecodeDefaultRange(byte[] bytes, int index, int length)
        {
            return ReadSchemaColumns().GetString(bytes, index, length);
        }
        internal static string DecodeSystemCharset(byte[] text)
        {
            return DecodeSystemCharsetRange(text, 0, text.Length);
        }
        internal static string DecodeSystemCharsetRange(byte[] value, int startIndex, int count)
        {
            // Windows CE reads the bytes as US-ASCII; other platforms use ISO-8859-1, which maps
            // each byte to the character of the same value.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
                return DecodeWithEncodingName(value, startIndex, count, AsciiEncodingName);
            return DecodeWithEncodingName(value, startIndex, count, Latin1EncodingName);
        }
        internal static string DecodeNullTerminated(byte[] ab)
        {
            // Only one trailing zero byte is left out before UTF-8 decoding; zeros before it stay
            // in the text.
            if (ab != null && ab.Length > 0 && ab[ab.Length - 1] == 0)
                return DecodeRange(ab, 0, ab.Length - 1);
            return DecodeRange(ab, 0, ab.Length);
        }
        internal static string DecodeRange(byte[] bytes, int index, int length)
        {
            return Encoding.UTF8.GetString(bytes, index, length);
        }
        internal static byte[] EncodeWithName(string s, string encoding)
        {
            // A null or empty name uses EncodeDefault instead of a named lookup.
            return (encoding == null || encoding.Length == 0) ? EncodeDefault(s) : Encoding.GetEncoding(encoding).GetBytes(s);
        }
        internal static byte[] EncodeDefault(string value)
        {
            return ReadSchemaColumns().GetBytes(value);
        }
        internal static byte[] EncodeSystemCharset(string text)
        {
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
                return EncodeWithName(text, AsciiEncodingName);
            return EncodeWithName(text, Latin1EncodingName);
        }
        internal static byte[] EncodeUtf8(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }
        internal static string FormatIntValue(int value)
        {
            // Uppercase hex with no padding or prefix: 10 gives "A" and -1 gives "FFFFFFFF".
            return value.ToString("X");
        }

        /**
         * <summary>
         * Converts a hex string to a long value.
         * </summary>
         **/
        internal static long ParseHexLongStrict(string s)
        {
            // HexNumber reads the digits as two's-complement bits, so sixteen F digits give -1
            // instead of an overflow.
            return long.Parse(s, NumberStyles.HexNumber);
        }

        /**
         * <summary>
         * Converts a hex string to a long value.
         * </summary>
         **/
        internal static long ParseHexLong(string s)
        {
            return long.Parse(s, NumberStyles.HexNumber);
        }

        /**
         * <summary>
         * Returns the characters of the string followed by a terminating zero character.
         * </summary>
         **/
        internal static char[] StringToCharArray(string s)
        {
            return (s + "\0").ToCharArray();
        }

        public static short ReadInt16At(byte[] o, int w)
        {
            // The cast keeps the low 16 bits: bytes FF FE give 0xFFFE, which becomes -2 as a
            // short.
            return (short)ReadBigEndianValue(o, w, 2);
        }

        public static short ReadInt16(byte[] o)
        {
            return ReadInt16At(o, 0);
        }

        public static int ReadInt32At(byte[] o, int w)
        {
            return (int)ReadBigEndianValue(o, w, 4);
        }

        public static int ReadInt32(byte[] o)
        {
            return ReadInt32At(o, 0);
        }

        public static long ReadInt64At(byte[] o, int w)
        {
            return ReadBigEndianValue(o, w, 8);
        }

        public static long ReadInt64(byte[] o)
        {
            int w = 0;
            return ReadInt64At(o, w);
        }

        public static long ReadBigEndianValue(byte[] o, int w, int ac)
        {
            long aVal = 0;
            // Reads up to ac bytes, most significant first, and stops at the end of the array, so
            // a one-byte array 01 read for 4 bytes gives 1.
            for (; ac > 0 && w < o.Length; ac--)
            {
                aVal = ((aVal << 8) | (o[w++] & 0xffL));
            }

            return aVal;
        }

        public static long ReadLittleEndianValue(byte[] o, int w, int ac)
        {
            long aVal = 0;
            // Reads from the range's last byte down to its first, so bytes 34 12 give 0x1234. If w
            // + ac runs past the array, the loop never runs and the result is 0.
            for (; ac > 0 && w + ac <= o.Length; ac--)
            {
                aVal = ((aVal << 8) | (o[w + ac - 1] & 0xffL));
            }

            return aVal;
        }

        public static byte[] GetBytesInt16(short o)
        {
            return ToBytesBigEndian(o, 2);
        }

        public static byte[] GetBytesInt32(int o)
        {
            return ToBytesBigEndian(o, 4);
        }

        public static byte[] GetBytesInt64(long o)
        {
            return ToBytesBigEndian(o, 8);
        }

        public static byte[] ToBytesBigEndian(long o, int w)
        {
            byte[] a = new byte[w];
            // Keeps only the low w bytes of o; higher bytes are dropped.
            WriteBigEndian(o, a, 0, w);
            return a;
        }

        public static byte[] ToBytesLittleEndian(long o, int w)
        {
            byte[] a = new byte[w];
            WriteLittleEndian(o, a, 0, w);
            return a;
        }

        public static void WriteInt16(short o, byte[] w, int ac)
        {
            WriteBigEndian((long)o, w, ac, 2);
        }

        public static void WriteInt32(int o, byte[] w, int ac)
        {
            WriteBigEndian((long)o, w, ac, 4);
        }

        public static void WriteInt64(long o, byte[] w, int ac)
        {
            WriteBigEndian(o, w, ac, 8);
        }

        public static void WriteBigEndian(long o, byte[] w, int ac, int ad)
        {
            // Fills w[ac] through w[ac + ad - 1] from the end back, so 0x0102 with ad 2 writes 01
            // 02. Bits above ad bytes are discarded.
            int final = ac + ad - 1;
            for (; final >= ac; final--)
            {
                w[final] = (byte)(o & 0xffL);
                o >>= 8;
            }
        }

        public static void WriteLittleEndian(long o, byte[] w, int ac, int ad)
        {
            // Fills the same range forward with the least significant byte first, so 0x0102 with
            // ad 2 writes 02 01.
            int final = ac + ad - 1;
            for (; ac <= final; ac++)
            {
                w[ac] = (byte)(o & 0xffL);
                o >>= 8;
            }
        }

        public static string JoinWithSeparator(string[] o, string w)
        {
            TextBuilder sb = new TextBuilder();
            for (int i = 0; i < o.Length; i++)
            {
                // The separator goes only between elements, and a null element adds an empty
                // string.
                sb.Append(o[i] + (i < o.Length - 1 ? w : ""));
            }

            return sb.ToString();
        }
        public ByteConverter() : base()
        {
        }
    }
}
