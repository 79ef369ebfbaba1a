/*
 * Provides static conversions between text, bytes and numbers: charset-aware decoding and
 * encoding, big- and little-endian integer packing, hex and GUID formatting, string splitting,
 * joining and trimming, and wrapping or extracting PEM certificate blocks. Most byte-transforming
 * entry points end in one of three pipelines, RunCompressor, EncryptBytesRange or ProcessBytes.
 * Each pipeline builds a fresh Transcoder per call, configures it, runs it, and turns a
 * CodecException into the shared EmptyBytes result. Charset names pass through ResolveCharsetName
 * before they reach Encoding.GetEncoding, so aliases become names the runtime recognizes. The
 * static constructor fills the PEM marker bytes and the charset candidate list once, and every
 * caller then shares those arrays.
 */
using Transcoder = Asn1Codec.TextCodec2;
namespace Ciphers
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Text;

    internal partial class EncodingUtilities : ProtocolConstants
    {
        internal const string Utf8Name = "UTF-8";
        internal const string EmptyName = "";
        internal const string AsciiName = "US-ASCII";
        internal const string Latin1Name = "ISO-8859-1";
        internal const string Iso2022JpName = "ISO-2022-JP";
        internal const string ShiftJisName = "SJIS";
        internal const string BlankName = "";
        internal const string UsAsciiName = "US-ASCII";
        internal const int ModeNone = 0;
        internal const int ModeOne = 1;
        internal const int ModeTwo = 2;

        /// <summary>
        /// Built with EncodeSystemBytes, so each marker character becomes one byte and the markers
        /// can be matched directly against raw PEM bytes.
        /// </summary>
        internal static byte[] BeginCertificateMarker;
        internal static byte[] EndCertificateMarker;
        /// <summary>
        /// The order sets the priority in DetectCharsetText: the first name whose decode and
        /// re-encode round trip reproduces the input wins. The array is static and writable, so a
        /// change to it affects every later detection.
        /// </summary>
        internal static string[] CharsetCandidates;

        /// <summary>
        /// Runs once, before the class is first used, so the markers and candidates are already set
        /// when the first static method reads them.
        /// </summary>
        static EncodingUtilities()
        {
            BeginCertificateMarker = EncodeSystemBytes("-----BEGIN CERTIFICATE-----");
            EndCertificateMarker = EncodeSystemBytes("-----END CERTIFICATE-----");
            CharsetCandidates = new string[] { Iso2022JpName, "UTF-8", "SHIFT_JIS", "EUC-JP" };
        }

        /// <summary>
        /// Guesses the charset of raw bytes by round trip. For each candidate it decodes the bytes,
        /// re-encodes the text, and accepts the candidate only if the result matches the input byte
        /// for byte. A CodecException from an unsupported candidate leaves this method instead of
        /// moving on to the next candidate.
        /// </summary>
        public static string DetectCharsetText(byte[] data)
        {
            for (int index = 0; index < CharsetCandidates.Length; index++)
            {
                // Bytes that are invalid in a charset are replaced during decoding, so the
                // re-encoded array differs. For example, 0x82 0xA0 is not valid UTF-8, so the
                // UTF-8 round trip yields other bytes and UTF-8 is rejected.
                byte[] encoded = EncodeWithCharset(DecodeFullWithCharset(data, CharsetCandidates[index]), CharsetCandidates[index]);
                if (ArraysEqual(data, encoded)) return CharsetCandidates[index];
            }
            // An empty string means that no candidate reproduced the input.
            return "";
        }

        /// <summary>
        /// Divides the tick count by 1000 and keeps only the low 32 bits. The result therefore lies
        /// between 0 and 4294967295 and wraps to zero instead of leaving that range.
        /// </summary>
        public static long GetLocalName()
        {
            long seconds = (ArrayUtil.GetTickCount() / 1000) & 0xFFFFFFFF;
            return seconds;
        }

        /// <summary>
        /// Returns "" for null and the same string otherwise; NullToEmptyText below behaves the
        /// same way.
        /// </summary>
        public static string NullToEmpty(string text)
        {
            string result = text == null ? "" : text;
            return result;
        }

        /// <summary>
        /// A non-null input is returned as the caller's own array, not as a copy, so writes through
        /// the result change the input; CopyBytes gives an independent array.
        /// </summary>
        public static byte[] NullToEmptyBytes(byte[] data)
        {
            byte[] result = data == null ? EmptyBytes : data;
            return result;
        }

        public static string NullToEmptyText(string text)
        {
            string result = text == null ? "" : text;
            return result;
        }

        /// <summary>
        /// Unlike NullToEmptyBytes, a non-null input always yields a fresh array of the same
        /// length, so the caller can modify the result without touching the original.
        /// </summary>
        public static byte[] CopyBytes(byte[] data)
        {
            byte[] result = data == null ? EmptyBytes : CopyRangeUnchecked(data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Forces offset into 0..Length and cuts count at the end of the array before copying. For
        /// a 10-byte array, offset 8 with count 5 gives bytes 8 and 9. Offset -3 becomes 0. Offset
        /// 12 becomes 10 and yields an empty array.
        /// </summary>
        public static byte[] CopyClampedRange(byte[] data, int offset, int count)
        {
            byte[] result;
            if (data == null)
            {
                result = EmptyBytes;
            }
            else
            {
                if (offset < 0) offset = 0;
                else if (offset > data.Length) offset = data.Length;
                if (count < 0) count = 0;
                if (offset + count > data.Length) count = data.Length - offset;
                result = CopyRangeUnchecked(data, offset, count);
            }
            return result;
        }

        /// <summary>
        /// Does no clamping of its own; callers must pass a range inside data, or Array.Copy
        /// throws.
        /// </summary>
        private static byte[] CopyRangeUnchecked(byte[] data, int offset, int count)
        {
            byte[] result = new byte[count];
            Array.Copy(data, offset, result, 0, count);
            return result;
        }

        /// <summary>
        /// Null becomes the shared EmptyBytes; any other string goes through EncodeUtf8.
        /// </summary>
        internal static byte[] EncodeDefault(string text)
        {
            byte[] result = text == null ? EmptyBytes : EncodeUtf8(text);
            return result;
        }

        /// <summary>
        /// Drops every trailing CR and LF, then appends exactly one LineSeparator, so "abc\r\n\n"
        /// and "abc" both end as "abc" plus one separator. Null or empty text, and text made only
        /// of line breaks, return an empty string with no separator.
        /// </summary>
        internal static string StripTrailingLineBreaks(string text)
        {
            if (text == null || text.Length == 0) return "";
            for (int index = text.Length - 1; index >= 0; index--)
            {
                if (text[index] != '\r' && text[index] != '\n')
                {
                    return ByteConverter.Substring(text, 0, index + 1) + LineSeparator;
                }
            }
            return "";
        }

        /// <summary>
        /// Finds the header line called name and returns its value with folded continuation lines
        /// joined. The search runs on a lowercased copy, but the value is cut from the original
        /// text, so name must be lower case to match. Continuation lines begin with a space or tab
        /// and keep that whitespace. With LineSeparator "\r\n", the text "Subject: a\r\n b\r\nX: y"
        /// and the name "subject" give "a b".
        /// </summary>
        internal static string UnfoldHeaderValue(string text, string name)
        {
            string lowered = text.ToLower();
            name = name + ": ";
            // A match at the very start needs no separator before it. Elsewhere the search
            // includes the separator and steps past it by 2. A failed IndexOf gives -1 + 2 = 1,
            // which the next check treats as not found.
            int start = lowered.StartsWith(name) ? 0 : lowered.IndexOf(LineSeparator + name) + 2;
            if (start == -1 || start == 1) return "";
            start += name.Length;
            TextBuilder builder = new TextBuilder();
            int end;
            // Each pass appends one physical line and moves past its separator. The loop stops at
            // the end of the text or when the next line does not begin with a space or tab.
            do
            {
                end = lowered.IndexOf(LineSeparator, start);
                builder.AppendString((end == -1) ? ByteConverter.SubstringFromIndex(text, start) : ByteConverter.Substring(text, start, end));
                start = end + 2;
            }
            while (end != -1 && end + 2 < text.Length && (text[end + 2] == ' ' || text[end + 2] == '\t'));
            return builder.ToString();
        }

        /// <summary>
        /// Returns 0 for null, non-numeric or out-of-range input, so a real 0 and a parse failure
        /// look the same to the caller.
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
        /// Turns the bytes into text with DecodeUtf8 and passes that text to DecodeBase64.
        /// </summary>
        internal static byte[] DecodeBase64Bytes(byte[] data)
        {
            byte[] result = DecodeBase64(DecodeUtf8(data));
            return result;
        }

        /// <summary>
        /// The as cast gives null instead of throwing when PathSegments.I returns something other
        /// than a byte array.
        /// </summary>
        internal static byte[] DecodeBase64(string text)
        {
            byte[] result = PathSegments.I(text, 4, 45) as byte[];
            return result;
        }

        /// <summary>
        /// Runs RunCompressor over the whole array with breakLines on and a line length of 76;
        /// CompressWithMode lets the caller choose breakLines.
        /// </summary>
        internal static byte[] CompressBytes(byte[] data)
        {
            byte[] result = CompressWithMode(data, true);
            return result;
        }

        internal static byte[] CompressWithMode(byte[] data, bool breakLines)
        {
            byte[] result = CompressRangeWithMode(data, 0, data.Length, breakLines);
            return result;
        }

        /// <summary>
        /// Runs InflateRange over the whole array and decodes the output with DecodeUtf8.
        /// </summary>
        internal static string InflateToText(byte[] data)
        {
            string result = DecodeUtf8(InflateRange(data, 0, data.Length));
            return result;
        }

        /// <summary>
        /// Forwards to CompressRangeWithMode with breakLines set to true. It therefore runs the
        /// same RunCompressor configuration as CompressBytes, limited to the given range.
        /// </summary>
        internal static byte[] InflateRange(byte[] data, int offset, int count)
        {
            byte[] result = CompressRangeWithMode(data, offset, count, true);
            return result;
        }

        /// <summary>
        /// Fixes the line length at 76 for every caller of this overload.
        /// </summary>
        internal static byte[] CompressRangeWithMode(byte[] data, int offset, int count, bool breakLines)
        {
            byte[] result = RunCompressor(data, offset, count, breakLines, 76);
            return result;
        }

        /// <summary>
        /// Builds a new Transcoder for each call. Setup happens in this order: break and CRC
        /// options, the input range, mode 1, then the line length. The result of L is returned only
        /// after DecodeMode completes. A CodecException during the run gives EmptyBytes, so callers
        /// cannot tell a failure from an empty result; other exception types still propagate.
        /// </summary>
        internal static byte[] RunCompressor(byte[] data, int offset, int count, bool breakLines, int lineLength)
        {
            Transcoder transcoder = new Transcoder(null, new object());
            transcoder.SetBreakAfterLine(breakLines);
            transcoder.SetComputeCrc(false);
            transcoder.i(data, offset, count);
            transcoder.Q(1);
            transcoder.x(lineLength);
            try
            {
                transcoder.DecodeMode();
            }
            catch (CodecException)
            {
                return EmptyBytes;
            }
            return transcoder.L();
        }

        /// <summary>
        /// Encodes the text with EncodeUtf8, runs EncryptBytes in the given mode, and decodes the
        /// output with DecodeUtf8.
        /// </summary>
        internal static string EncryptText(int mode, string text)
        {
            string result = DecodeUtf8(EncryptBytes(mode, EncodeUtf8(text)));
            return result;
        }

        /// <summary>
        /// Runs the same EncryptBytes pipeline as EncryptText, but encodes the input with
        /// EncodeAscii and decodes the output with DecodeNullTerminated, which drops one trailing
        /// zero byte.
        /// </summary>
        internal static string DecryptText(int mode, string text)
        {
            string result = DecodeNullTerminated(EncryptBytes(mode, EncodeAscii(text)));
            return result;
        }

        internal static byte[] EncryptBytes(int mode, byte[] data)
        {
            byte[] result = EncryptBytesRange(mode, data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Each call builds a fresh Transcoder, calls SetDisposeRequested(false), loads the range
        /// and sets the mode. It then calls GetStringProperty inside the try and returns the bytes
        /// from UpdateEndTicks. A CodecException from that call returns EmptyBytes.
        /// </summary>
        internal static byte[] EncryptBytesRange(int mode, byte[] data, int offset, int count)
        {
            Transcoder transcoder = new Transcoder(null, new object());
            transcoder.SetDisposeRequested(false);
            transcoder.o(data, offset, count);
            transcoder.Q(mode);
            try
            {
                transcoder.GetStringProperty();
            }
            catch (CodecException)
            {
                return EmptyBytes;
            }
            return transcoder.UpdateEndTicks();
        }

        /// <summary>
        /// The decrypt text helpers differ only in their byte conversions. DecryptTextToString,
        /// DecryptTextLines and DecryptTextFlag use EncodeUtf8 and DecodeUtf8. DecryptTextAlt,
        /// DecryptTextTrimmed and DecryptCharsFlag use EncodeAscii and DecodeNullTerminated. All
        /// six end in ProcessBytes.
        /// </summary>
        public static string DecryptTextToString(int mode, string text)
        {
            string result = DecodeUtf8(DecryptBytes(mode, EncodeUtf8(text)));
            return result;
        }

        internal static string DecryptTextAlt(int mode, string text)
        {
            string result = DecodeNullTerminated(DecryptBytes(mode, EncodeAscii(text)));
            return result;
        }

        /// <summary>
        /// Removes every CRLF pair from the decoded text but keeps a lone CR or LF: "ab\r\ncd\n"
        /// becomes "abcd\n".
        /// </summary>
        internal static string DecryptTextLines(int mode, string text)
        {
            string decoded = DecodeUtf8(DecryptBytes(mode, EncodeUtf8(text)));
            string result = decoded.Replace("\r\n", "");
            return result;
        }

        /// <summary>
        /// Applies the same CRLF removal as DecryptTextLines after DecodeNullTerminated has dropped
        /// a trailing zero byte.
        /// </summary>
        internal static string DecryptTextTrimmed(int mode, string text)
        {
            string decoded = DecodeNullTerminated(DecryptBytes(mode, EncodeAscii(text)));
            string result = decoded.Replace("\r\n", "");
            return result;
        }

        /// <summary>
        /// The flag reaches SetComputeCrc in ProcessBytes; the decrypt helpers without a flag pass
        /// false.
        /// </summary>
        internal static string DecryptTextFlag(int mode, string text, bool flag)
        {
            string result = DecodeUtf8(DecryptBytesFlag(mode, EncodeUtf8(text), flag));
            return result;
        }

        internal static string DecryptCharsFlag(int mode, string text, bool flag)
        {
            string result = DecodeNullTerminated(DecryptBytesFlag(mode, EncodeAscii(text), flag));
            return result;
        }

        /// <summary>
        /// Runs ProcessBytes over the whole array with the CRC flag off; DecryptBytesFlag and
        /// DecryptBytesRange change the flag or the range.
        /// </summary>
        internal static byte[] DecryptBytes(int mode, byte[] data)
        {
            byte[] result = ProcessBytes(mode, data, 0, data.Length, false);
            return result;
        }

        internal static byte[] DecryptBytesFlag(int mode, byte[] data, bool flag)
        {
            byte[] result = ProcessBytes(mode, data, 0, data.Length, flag);
            return result;
        }

        internal static byte[] DecryptBytesRange(int mode, byte[] data, int offset, int count)
        {
            byte[] result = ProcessBytes(mode, data, offset, count, false);
            return result;
        }

        /// <summary>
        /// Compared with RunCompressor, this pipeline calls pg(false) instead of SetBreakAfterLine,
        /// takes the CRC setting and the mode from the caller, and sets no line length. It still
        /// runs DecodeMode, returns the result of L, and maps a CodecException to EmptyBytes.
        /// </summary>
        internal static byte[] ProcessBytes(int mode, byte[] data, int offset, int count, bool flag)
        {
            Transcoder transcoder = new Transcoder(null, new object());
            transcoder.pg(false);
            transcoder.SetComputeCrc(flag);
            transcoder.i(data, offset, count);
            transcoder.Q(mode);
            try
            {
                transcoder.DecodeMode();
            }
            catch (CodecException)
            {
                return EmptyBytes;
            }
            return transcoder.L();
        }

        /// <summary>
        /// Builds an int from count bytes starting at offset, low byte first when littleEndian is
        /// set and high byte first otherwise. From the bytes 0x12 0x34, little-endian gives 0x3412
        /// and big-endian gives 0x1234.
        /// </summary>
        internal static int ReadIntBytes(byte[] data, int offset, int count, bool littleEndian)
        {
            int result = 0;
            int position = offset;
            if (littleEndian)
            {
                for (int index = 0; index < count; index++)
                {
                    // Masking with 255 keeps each byte in 0..255 before it is shifted to bit
                    // position 8 * index.
                    result |= (data[position++] & 255) << 8 * index;
                }
            }
            else
            {
                while (count-- > 0)
                {
                    result = (result << 8) | (data[position++] & 255);
                }
            }
            return result;
        }

        internal static int ReadIntBigEndian(byte[] data, int offset, int count)
        {
            int result = ReadIntBytes(data, offset, count, false);
            return result;
        }

        /// <summary>
        /// Reads count bytes high byte first into a long, with no bounds clamping; the bytes 0x01
        /// 0x00 0x00 give 65536.
        /// </summary>
        internal static long ReadLongBigEndian(byte[] data, int offset, int count)
        {
            long result = 0;
            while (count-- > 0)
            {
                result = (result << 8) | (data[offset++] & 255);
            }
            return result;
        }

        /// <summary>
        /// Returns any parsed value of zero or more. A negative number keeps the default message,
        /// and a parse failure replaces it with one built from the caught exception. Both cases end
        /// in CodecException with code 202.
        /// </summary>
        internal static int ParsePositiveIntOrThrow(string text)
        {
            string message = "Invalid argument: could not parse a positive integer value from \"" + text + "\".";
            try
            {
                int value = int.Parse(text);
                if (value >= 0) return value;
            }
            catch (Exception ex)
            {
                message = "Error parsing positive integer: " + CodecException.GetMessage(ex);
            }
            throw new CodecException(202, message);
        }

        /// <summary>
        /// Trims surrounding whitespace before parsing, so " 42 " gives 42. A null string or any
        /// parse failure is rethrown as CodecException 202.
        /// </summary>
        internal static int ParseIntOrThrow(string text)
        {
            try
            {
                return int.Parse(text.Trim());
            }
            catch (Exception ex)
            {
                string message = "Error parsing integer: " + CodecException.GetMessage(ex);
                throw new CodecException(202, message);
            }
        }

        /// <summary>
        /// Writes the value least significant byte first and drops zero high-order bytes, keeping
        /// at least one. 0x1234 gives {0x34, 0x12} and 0 gives {0x00}. A negative value keeps all
        /// four bytes because its top byte is nonzero.
        /// </summary>
        internal static byte[] IntToMinimalBytes(int value)
        {
            int length = 4;
            uint mask = 0xff000000;

            // Each pass moves the mask one byte lower, from 0xff000000 to 0x00ff0000 and onward,
            // and the loop stops at the first nonzero byte from the top.
            while (length > 1 && (value & mask) == 0)
            {
                length--;
                mask >>= 8;
            }

            byte[] result = new byte[length];
            int index = 0;
            while (index < length)
            {
                result[index] = (byte)value;
                index++;
                value >>= 8;
            }
            return result;
        }

        /// <summary>
        /// Keeps only the low length bytes of the value in big-endian order, with length capped at
        /// 4: 0x010203 with length 2 gives {0x02, 0x03}.
        /// </summary>
        internal static byte[] IntToBytesBigEndian(int value, int length)
        {
            length = Math.Min(length, 4);
            byte[] result = new byte[length];
            int index = 0;
            while (index < length)
            {
                result[length - index++ - 1] = (byte)(value & 255);
                value >>= 8;
            }
            return result;
        }

        /// <summary>
        /// Reads at most four bytes and never past the end of data. With {0x01, 0x02, 0x03}, offset
        /// 1 and count 4, it reads two bytes and returns 0x0203.
        /// </summary>
        internal static int ReadBigEndianInt(byte[] data, int offset, int count)
        {
            count = Math.Min(count, 4);
            count = Math.Min(count, data.Length - offset);
            int result = 0;
            int index = offset;
            while (index < offset + count)
            {
                result = (result << 8) | (data[index] & 255);
                index++;
            }
            return result;
        }

        /// <summary>
        /// Formats the value as uppercase hex and forces exactly two characters. A single digit
        /// gets a leading zero, so 10 gives "0A". Longer output keeps only its first two
        /// characters, so 0x1AB gives "1A" and -1 gives "FF" from "FFFFFFFF". Any exception inside
        /// is rethrown as CodecException 202.
        /// </summary>
        internal static string IntToHexPair(int value)
        {
            try
            {
                string hex = FormatHexInt(value).ToUpper();
                if (hex.Length > 2)
                {
                    return ByteConverter.Substring(hex, 0, 2);
                }
                else if (hex.Length < 2)
                {
                    return "0" + hex;
                }
                else
                    return hex;
            }
            catch (Exception)
            {
                throw new CodecException(202, "Invalid argument.");
            }
        }

        internal static string BytesToSpacedHex(byte[] data)
        {
            string result = JoinHexBytes(data, " ");
            return result;
        }

        /// <summary>
        /// Null input gives an empty string. Each byte becomes a two-digit pair, with the separator
        /// only between pairs, so {0x0A, 0xFF} with " " gives "0A FF".
        /// </summary>
        internal static string JoinHexBytes(byte[] data, string separator)
        {
            if (data == null) return "";
            TextBuilder builder = new TextBuilder();
            int index = 0;
            while (index < data.Length)
            {
                builder.AppendString(IntToHexPair(data[index]));
                if (index < data.Length - 1)
                {
                    builder.AppendString(separator);
                }
                index++;
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Returns the decoded body of a CERTIFICATE PEM block found in data. If data holds no such
        /// block, it looks in the file whose path is data read as text.
        /// </summary>
        public static byte[] ExtractCertificate(byte[] data)
        {
            byte[] result = ExtractPemPayload(data, "CERTIFICATE");
            return result;
        }

        /// <summary>
        /// Goes through BuildPemBlock, so it wraps data in CERTIFICATE begin and end lines with
        /// five dashes, no headers and a line length of 72, rather than extracting anything.
        /// </summary>
        internal static byte[] ExtractCertificateLoose(byte[] data)
        {
            byte[] result = ExtractPemBody(data, "CERTIFICATE");
            return result;
        }

        internal static byte[] ExtractPemBody(byte[] data, string label)
        {
            byte[] result = ExtractPemWithIndent(data, label, 5);
            return result;
        }

        internal static byte[] ExtractPemWithIndent(byte[] data, string label, int dashCount)
        {
            byte[] result = ExtractPemWithHeader(data, label, dashCount, "");
            return result;
        }

        internal static byte[] ExtractPemWithHeader(byte[] data, string label, int dashCount, string headers)
        {
            byte[] result = BuildPemBlock(data, label, dashCount, 72, headers);
            return result;
        }

        /// <summary>
        /// Builds a PEM-style block made of a begin line, optional header lines, the body, a line
        /// break when needed, and the end line. Empty or null data returns EmptyBytes before any
        /// other work. Unlike the pipelines above, this method does not catch a CodecException from
        /// its transcoder run, so the exception reaches the caller.
        /// </summary>
        internal static byte[] BuildPemBlock(byte[] data, string label, int dashCount, int lineLength, string headers)
        {
            if (data == null || data.Length == 0)
            {
                return EmptyBytes;
            }
            // Null headers become empty. Non-empty headers gain a trailing CRLF when they lack
            // one, so the body starts on its own line.
            if (headers == null)
            {
                headers = "";
            }
            else if (headers.Length > 0)
            {
                if (!headers.EndsWith("\r\n"))
                {
                    headers = headers + "\r\n";
                }
            }
            // Puts dashCount dashes on each side, padded with 5 - dashCount spaces. dashCount 5
            // gives "-----BEGIN CERTIFICATE-----" and dashCount 3 gives "---  BEGIN CERTIFICATE
            // ---"; counts above 5 get no padding.
            string dashes = "";
            string spaces = "";
            int index = 0;
            while (index < dashCount)
            {
                dashes = dashes + '-';
                index++;
            }
            index = dashCount;
            while (index < 5)
            {
                spaces = spaces + ' ';
                index++;
            }
            byte[] beginLine = EncodeSystemBytes(dashes + spaces + "BEGIN " + label.ToUpper() + spaces + dashes + "\r\n");
            byte[] endLine = EncodeSystemBytes(dashes + spaces + "END " + label.ToUpper() + spaces + dashes + "\r\n");
            // Only data with a byte above 127 in its first 5000 bytes goes through the transcoder,
            // with mode 1 and the requested line length. Other data is copied into the block
            // unchanged.
            if (ContainsNonAsciiByte(data))
            {
                Transcoder transcoder = new Transcoder(null, new object());
                transcoder.i(data, 0, data.Length);
                transcoder.Q(1);
                transcoder.x(lineLength);
                transcoder.DecodeMode();
                data = transcoder.L();
            }
            // Appends CrLfBytes before the end line unless ByteBuffer.F returns true for data and
            // CrLfBytes.
            byte[] lineEnd = ByteBuffer.F(data, CrLfBytes) ? EmptyBytes : CrLfBytes;
            byte[] result = new ByteBuffer().I(beginLine).Q(headers).I(data).I(lineEnd).I(endLine).B();
            return result;
        }

        /// <summary>
        /// Checks only the first 5000 bytes, so a byte above 127 after that point is not seen and
        /// the data counts as ASCII. BuildPemBlock and ExtractPemPayload both use this check to
        /// decide whether data is transcoded or base64-decoded.
        /// </summary>
        internal static bool ContainsNonAsciiByte(byte[] data)
        {
            int limit = Math.Min(5000, data.Length);
            int index = 0;
            while (index < limit)
            {
                if (data[index] > 127) return true;
                index++;
            }
            return false;
        }

        /// <summary>
        /// Finds the body between "-----BEGIN label-----" and "-----END label-----" and
        /// base64-decodes it. If the begin marker is absent, data is read by DecodeUtf8 as a file
        /// path. When that file is accessible, its whole content replaces data and the search runs
        /// again. With no begin marker the body starts at offset 0, and with no end marker it runs
        /// to the end, so plain base64 input is decoded whole.
        /// </summary>
        internal static byte[] ExtractPemPayload(byte[] data, string label)
        {
            if (data == null || data.Length == 0)
            {
                return EmptyBytes;
            }
            // Labels are upper-cased, so "certificate" and "CERTIFICATE" find the same markers.
            byte[] beginMarker = EncodeSystemBytes("-----BEGIN " + label.ToUpper() + "-----");
            byte[] endMarker = EncodeSystemBytes("-----END " + label.ToUpper() + "-----");
            ByteBuffer buffer = new ByteBuffer();
            buffer.g(data);
            int start = buffer.aN(beginMarker);
            if (start == -1)
            {
                Asn1Codec.FileItem file = new Asn1Codec.FileItem(DecodeUtf8(data));
                if (file.IsAccessible())
                {
                    ByteStreamReader reader = null;
                    try
                    {
                        reader = new ByteStreamReader(file);
                        // Sizes the array from the file length and fills it in a loop, because one
                        // ReadBlock may return fewer bytes than asked; the loop ends when a read
                        // returns 0.
                        data = new byte[(int)file.Size];
                        int read = 0;
                        int total = 0;
                        while ((read = reader.ReadBlock(data, total, data.Length - total)) > 0)
                        {
                            total += read;
                        }
                        reader.Flush();
                        buffer.g(data);
                    }
                    catch (IOException)
                    {
                        // A read failure returns EmptyBytes. A path that is not accessible leaves
                        // the buffer holding the original data, which is then searched again.
                        return EmptyBytes;
                    }
                }
                start = buffer.aN(beginMarker);
            }
            if (start >= 0)
            {
                start += beginMarker.Length;
            }
            else
            {
                start = 0;
            }
            // The end marker is searched from just after the begin marker. Any result below start
            // means there is no end marker, and the body runs to the end of data.
            int end = buffer.j(endMarker, start);
            if (end < start)
            {
                end = data.Length;
            }
            data = CopyClampedRange(data, start, end - start);
            // A slice with a byte above 127 in its first 5000 bytes is returned as it is, without
            // base64 decoding.
            if (!ContainsNonAsciiByte(data))
            {
                data = DecodeBase64Bytes(data);
            }
            return data;
        }

        /// <summary>
        /// Runs both inputs through ExtractCertificate first, so each can be PEM text, bare base64
        /// or a file path, and only the extracted bytes are passed to ByteBuffer.r.
        /// </summary>
        internal static bool CertificatesEqual(byte[] first, byte[] second)
        {
            bool result = ByteBuffer.r(ExtractCertificate(first), ExtractCertificate(second));
            return result;
        }

        /// <summary>
        /// Two nulls are equal and one null is not. Otherwise the arrays must match in length and
        /// in every byte.
        /// </summary>
        internal static bool ArraysEqual(byte[] first, byte[] second)
        {
            if (first == null && second == null)
            {
                return true;
            }
            if (first == null || second == null || first.Length != second.Length)
            {
                return false;
            }
            for (int index = 0; index < first.Length; index++)
            {
                if (first[index] != second[index])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rewrites each line break form, LF, CR, CRLF or LFCR, as one CRLF, and collapses each run
        /// of spaces and tabs into one space. Whitespace at the start of the text or right after a
        /// line break is dropped, while a space before a line break stays. For example, "  a \t
        /// b\n\n c" becomes "a b\r\n\r\nc".
        /// </summary>
        internal static string NormalizeLineEndings(string text)
        {
            TextBuilder builder = new TextBuilder();
            char previous = '\0';
            for (int index = 0; index < text.Length; index++)
            {
                char current = text[index];
                switch (current)
                {
                    // A CR right after an LF, or an LF right after a CR, is folded into the break
                    // already written. previous is then cleared, so a third break character starts
                    // a new line.
                    case '\n':
                        if (previous == '\r')
                        {
                            previous = '\0';
                            continue;
                        }
                        builder.AppendString("\r\n");
                        break;
                    case '\r':
                        if (previous == '\n')
                        {
                            previous = '\0';
                            continue;
                        }
                        builder.AppendString("\r\n");
                        break;
                    // Clearing previous after a whitespace character means the later spaces or
                    // tabs in the same run append nothing.
                    case '\t':
                    case ' ':
                        if (previous != '\n' && previous != '\r' && previous != '\0')
                        {
                            builder.AppendChar(' ');
                        }
                        previous = '\0';
                        continue;
                    default:
                        builder.AppendChar(current);
                        break;
                }
                previous = current;
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Removes leading and trailing characters that appear in trimChars. Null or empty text
        /// gives "", and null or empty trimChars returns the text unchanged. If every character is
        /// in trimChars, start stays at Length and end at Length - 1, so Substring takes zero
        /// characters: "xxx" with {'x'} gives "".
        /// </summary>
        public static string TrimCharSet(string text, char[] trimChars)
        {
            if (IsNullOrEmpty(text))
            {
                return "";
            }
            if (trimChars == null || trimChars.Length == 0)
            {
                return text;
            }
            int start = text.Length;
            int index = 0;
            while (index < text.Length)
            {
                char current = text[index];
                bool found = false;
                int charIndex = 0;
                while (charIndex < trimChars.Length)
                {
                    if (current == trimChars[charIndex])
                    {
                        found = true;
                        break;
                    }
                    charIndex++;
                }
                if (!found)
                {
                    start = index;
                    break;
                }
                index++;
            }
            int end = text.Length - 1;
            index = text.Length - 1;
            while (index >= 0)
            {
                char current = text[index];
                bool found = false;
                int charIndex = 0;
                while (charIndex < trimChars.Length)
                {
                    if (current == trimChars[charIndex])
                    {
                        found = true;
                        break;
                    }
                    charIndex++;
                }
                if (!found)
                {
                    end = index;
                    break;
                }
                index--;
            }
            string result = text.Substring(start, end - start + 1);
            return result;
        }

        /// <summary>
        /// Rounds the value up to the next multiple: 10 with multiple 4 has remainder 2 and becomes
        /// 12, while 12 stays 12. A multiple of 0 throws DivideByZeroException from the % operator.
        /// </summary>
        public static int RoundUpToMultiple(int value, int multiple)
        {
            int remainder = value % multiple;
            int result = (remainder == 0) ? value : value + (multiple - remainder);
            return result;
        }

        public static string JoinStrings(string separator, string[] parts)
        {
            string result = JoinStringRange(separator, parts, 0, (parts != null) ? parts.Length : 0);
            return result;
        }

        /// <summary>
        /// Joins count elements from start, with the separator only between them. Null parts gives
        /// "", and count is cut so the range stays inside parts.
        /// </summary>
        public static string JoinStringRange(string separator, string[] parts, int start, int count)
        {
            if (parts == null)
            {
                return "";
            }
            // Turns count into an exclusive end index: with 5 parts, start 1 and count 10, it
            // becomes min(10, 4) + 1 = 5.
            count = Math.Min(count, parts.Length - start) + start;
            int first = start;
            TextBuilder builder = new TextBuilder();
            while (start < count)
            {
                // A separator goes before every element except the first one taken.
                if (start != first)
                {
                    builder.AppendString(separator);
                }
                builder.AppendString(parts[start]);
                start++;
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Splits the text at any single character from separators, not at the whole separator
        /// string. Trimming uses char.IsWhiteSpace, and empty pieces are dropped unless keepEmpty
        /// is set. With "," and trim on, "a, ,b," gives {"a", "b"}. A trailing separator never
        /// produces a final empty piece, even with keepEmpty, because the tail is added only when
        /// partStart is before the end.
        /// </summary>
        public static string[] SplitString(string text, string separators, bool trim, bool keepEmpty)
        {
            string[] result;
            if (text == null || text.Length == 0)
            {
                result = new string[0];
            }
            else
            {
                char[] chars = text.ToCharArray();
                char[] separatorChars = separators.ToCharArray();
                ObjectList parts = new ObjectList();
                int partStart = 0;
                int index = 0;
                while (index < chars.Length)
                {
                    int separatorIndex = 0;
                    while (separatorIndex < separatorChars.Length)
                    {
                        if (chars[index] == separatorChars[separatorIndex])
                        {
                            int begin = partStart;
                            int end = index;
                            if (trim)
                            {
                                // Moves begin and end inward over whitespace; when begin equals
                                // end afterwards, the piece is empty.
                                while (begin < end && char.IsWhiteSpace(chars[begin]))
                                {
                                    begin++;
                                }
                                while (begin < end && char.IsWhiteSpace(chars[end - 1]))
                                {
                                    end--;
                                }
                            }
                            if (begin != end || keepEmpty)
                            {
                                parts.Add(ByteConverter.Substring(text, begin, end));
                            }
                            partStart = index + 1;
                            break;
                        }
                        separatorIndex++;
                    }
                    index++;
                }
                // Handles the text after the last separator, trims it with string.Trim, and keeps
                // it under the same empty-piece rule.
                if (partStart < text.Length)
                {
                    string rest = ByteConverter.SubstringFromIndex(text, partStart);
                    if (trim)
                    {
                        rest = rest.Trim();
                    }
                    if (rest.Length > 0 || keepEmpty)
                    {
                        parts.Add(rest);
                    }
                }
                result = (string[])parts.ToArray(typeof(string));
            }
            return result;
        }

        /// <summary>
        /// Fixes keepEmpty to false; SplitStringDefault also fixes trim to false.
        /// </summary>
        public static string[] SplitStringTrimmed(string text, string separators, bool trim)
        {
            string[] result = SplitString(text, separators, trim, false);
            return result;
        }

        public static string[] SplitStringDefault(string text, string separators)
        {
            string[] result = SplitStringTrimmed(text, separators, false);
            return result;
        }

        /// <summary>
        /// Uses the static object.Equals, so a null value matches a null element and other values
        /// use their own Equals override. Returns the first matching index, or -1 when nothing
        /// matches.
        /// </summary>
        public static int IndexOfObject(object[] items, object value)
        {
            int index = 0;
            while (index < items.Length)
            {
                if (object.Equals(value, items[index]))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

        public static bool ContainsObject(object[] items, object value)
        {
            bool result = IndexOfObject(items, value) >= 0;
            return result;
        }

        /// <summary>
        /// True only when the value is found in both arrays.
        /// </summary>
        public static bool ContainsInBoth(object[] first, object[] second, object value)
        {
            bool result = ContainsObject(first, value) && ContainsObject(second, value);
            return result;
        }

        /// <summary>
        /// Upper-cases the first character under the current culture's rules and keeps the rest
        /// unchanged.
        /// </summary>
        public static string CapitalizeFirst(string text)
        {
            string first = ByteConverter.Substring(text, 0, 1);
            string result = first.ToUpper() + ByteConverter.SubstringFromIndex(text, 1);
            return result;
        }

        public static long ParseLongDecimal(string text)
        {
            long result = ParseLongWithBase(text, 10);
            return result;
        }

        /// <summary>
        /// Only radix 16 changes the parse style; any other radix is parsed as decimal. HexNumber
        /// accepts no sign and no "0x" prefix, so "ff" gives 255.
        /// </summary>
        public static long ParseLongWithBase(string text, int radix)
        {
            long result = long.Parse(text, (radix == 16) ? NumberStyles.HexNumber : NumberStyles.Integer);
            return result;
        }

        /// <summary>
        /// Packs the value big-endian into length bytes, runs them through DecryptBytes with mode
        /// 8, and decodes the output with DecodeUtf8.
        /// </summary>
        internal static string FormatLongAsText(long value, int length)
        {
            byte[] bytes = LongToBytes(value, length);
            string result = DecodeUtf8(DecryptBytes(8, bytes));
            return result;
        }

        /// <summary>
        /// Packs the value big-endian into length bytes, passes them with flag to the static
        /// Transcoder.e, and decodes the result with DecodeUtf8.
        /// </summary>
        internal static string FormatLongWithFlag(long value, int length, bool flag)
        {
            string result = DecodeUtf8(Transcoder.e(LongToBytes(value, length), flag));
            return result;
        }

        /// <summary>
        /// Accepts only the ASCII codes 48 to 57, 65 to 70 and 97 to 102, which are 0-9, A-F and
        /// a-f. An empty array has nothing to reject and returns true.
        /// </summary>
        internal static bool IsHexBytes(byte[] data)
        {
            int lowerA = 97;
            int lowerF = 102;
            int upperA = 65;
            int upperF = 70;
            int digitZero = 48;
            int digitNine = 57;
            int index = 0;
            while (index < data.Length)
            {
                int value = data[index] & 255;
                bool isHex = false;
                if (value < lowerA || value > lowerF)
                {
                    if (value >= upperA && value <= upperF)
                    {
                        isHex = true;
                    }
                    else
                    {
                        isHex = value >= digitZero && value <= digitNine;
                    }
                }
                else
                {
                    isHex = true;
                }
                if (!isHex)
                {
                    return false;
                }
                index++;
            }
            return true;
        }

        public static char CharAtBuilder(TextBuilder builder, int index)
        {
            char result = builder.GetCharAt(index);
            return result;
        }

        /// <summary>
        /// Takes start and an exclusive end and converts them to the start-and-length form that
        /// Substring expects; SubstringRange does the same for strings.
        /// </summary>
        public static string SubstringBuilder(TextBuilder builder, int start, int end)
        {
            string result = builder.Substring(start, end - start);
            return result;
        }

        public static string SubstringFromBuilder(TextBuilder builder, int start)
        {
            string result = SubstringBuilder(builder, start, builder.Length);
            return result;
        }

        public static string SubstringFrom(string text, int start)
        {
            string result = text.Substring(start);
            return result;
        }

        public static string SubstringRange(string text, int start, int end)
        {
            string result = text.Substring(start, end - start);
            return result;
        }

        public static bool EqualsOrdinalIgnoreCase(string first, string second)
        {
            bool result = CompareIgnoreCase(first, second) == 0;
            return result;
        }

        /// <summary>
        /// Returns the result of string.CompareTo, a culture-sensitive and case-aware ordering that
        /// is negative, zero or positive, not a position in the string.
        /// </summary>
        public static int IndexOfIgnoreCase(string first, string second)
        {
            int result = first.CompareTo(second);
            return result;
        }

        /// <summary>
        /// Compares ordinally and ignores case, with no dependence on the current culture;
        /// EqualsOrdinalIgnoreCase tests this result for zero.
        /// </summary>
        public static int CompareIgnoreCase(string first, string second)
        {
            int result = string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
            return result;
        }

        /// <summary>
        /// Swallows any failure, including an unknown charset, and returns an empty string.
        /// DecodeRangeWithCharset throws CodecException in the same cases.
        /// </summary>
        internal static string DecodeWithCharset(byte[] data, string charset)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding(ResolveCharsetName(charset));
                return encoding.GetString(data, 0, data.Length);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// A null or empty charset selects DecodeUtf8Range; any other name is resolved through
        /// ResolveCharsetName first. Every exception is wrapped in CodecException.
        /// </summary>
        internal static string DecodeRangeWithCharset(byte[] data, int offset, int count, string charset)
        {
            try
            {
                if (charset == null || charset.Length == 0)
                {
                    return DecodeUtf8Range(data, offset, count);
                }
                Encoding encoding = Encoding.GetEncoding(ResolveCharsetName(charset));
                return encoding.GetString(data, offset, count);
            }
            catch (Exception ex)
            {
                throw new CodecException(ex);
            }
        }

        /// <summary>
        /// Maps common aliases, compared in lower case, to names that Encoding.GetEncoding
        /// recognizes: "utf8" becomes "UTF-8", "cp932" becomes "shift_jis" and "ujis" becomes
        /// "euc-jp". A name with no mapping comes back exactly as given, without lowercasing. Null
        /// or empty input is returned as it is.
        /// </summary>
        protected static string ResolveCharsetName(string charset)
        {
            if (IsNullOrEmpty(charset))
            {
                return charset;
            }
            string name = charset.ToLower();
            if (name.Equals("utf8"))
            {
                return "UTF-8";
            }
            else if (name.Equals("euc") || name.Equals("eucjp") || name.Equals("eucjpms") || name.Equals("eucjp-win") || name.Equals("eucjis") || name.Equals("euc_jp") || name.Equals("eucjp-ms") || name.Equals("euc-jp-ms") || name.Equals("euc-jis-2004") || name.Equals("euc-jp-open") || name.Equals("ujis"))
            {
                return "euc-jp";
            }
            else if (name.Equals("cp932") || name.Equals("ms932") || name.Equals("windows-31j") || name.Equals("cswindows31j") || name.Equals("sjis-win") || name.Equals("shift_jis-2004") || name.Equals("jis_c6220-1969-jp"))
            {
                return "shift_jis";
            }
            else if (name.Equals("iso-2022-jp-1") || name.Equals("iso-2022-jp-2") || name.Equals("iso-2022-jp-ms") || name.Equals("jis") || name.Equals("jis-ms"))
            {
                return "iso-2022-jp";
            }
            else if (name.Equals("ansi_x3.110-1983") || name.Equals("iso-ir-99") || name.Equals("csa_t500-1983") || name.Equals("naplps") || name.Equals("csiso99naplps"))
            {
                return "us-ascii";
            }
            else if (name.Equals("8bit"))
            {
                return "ISO-8859-1";
            }
            else if (name.Equals("cp1252"))
            {
                return "windows-1252";
            }
            else if (name.Equals("t.101-g2") || name.Equals("iso-ir-128"))
            {
                return "UTF-8";
            }
            return charset;
        }

        /// <summary>
        /// Any exception, including the CodecException already raised by DecodeRangeWithCharset, is
        /// wrapped again in a new CodecException.
        /// </summary>
        internal static string DecodeFullWithCharset(byte[] data, string charset)
        {
            string result;
            try
            {
                result = DecodeRangeWithCharset(data, 0, data.Length, charset);
            }
            catch (Exception ex)
            {
                throw new CodecException(ex);
            }
            return result;
        }

        internal static string DecodeUtf8(byte[] data)
        {
            string result = DecodeUtf8Range(data, 0, data.Length);
            return result;
        }


        /// <summary>
        /// Decodes with the Encoding object returned by GetDotNetVersionString. DecodeUtf8 and the
        /// empty-charset path of DecodeRangeWithCharset both end here.
        /// </summary>
        internal static string DecodeUtf8Range(byte[] data, int offset, int count)
        {
            string result = GetDotNetVersionString().GetString(data, offset, count);
            return result;
        }

        internal static string DecodeSystemText(byte[] data)
        {
            string result = DecodeSystemRange(data, 0, data.Length);
            return result;
        }

        /// <summary>
        /// Uses US-ASCII on WinCE and ISO-8859-1 on other platforms. ISO-8859-1 maps each byte
        /// 0..255 to the character with the same code, so EncodeSystemBytes restores the original
        /// bytes.
        /// </summary>
        internal static string DecodeSystemRange(byte[] data, int offset, int count)
        {
            string result;
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                result = DecodeRangeWithCharset(data, offset, count, "US-ASCII");
            }
            else
            {
                result = DecodeRangeWithCharset(data, offset, count, "ISO-8859-1");
            }
            return result;
        }

        /// <summary>
        /// Drops the last byte only when it is zero; zero bytes anywhere else are decoded with the
        /// rest.
        /// </summary>
        internal static string DecodeNullTerminated(byte[] data)
        {
            string result;
            if (data != null && data.Length > 0 && data[data.Length - 1] == (byte)0)
            {
                result = DecodeEncodingRange(data, 0, data.Length - 1);
            }
            else
            {
                result = DecodeEncodingRange(data, 0, data.Length);
            }
            return result;
        }

        internal static string DecodeEncodingRange(byte[] data, int offset, int count)
        {
            string result = BlockSizeReader.I('\u0090', 196).GetString(data, offset, count);
            return result;
        }

        /// <summary>
        /// A null or empty charset uses EncodeUtf8; any other name goes through ResolveCharsetName.
        /// Unsupported names and encoding errors surface as CodecException.
        /// </summary>
        internal static byte[] EncodeWithCharset(string text, string charset)
        {
            try
            {
                byte[] result;
                if (charset == null || charset.Length == 0)
                {
                    result = EncodeUtf8(text);
                }
                else
                {
                    result = Encoding.GetEncoding(ResolveCharsetName(charset)).GetBytes(text);
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new CodecException(ex);
            }
        }


        /// <summary>
        /// Counterpart of DecodeSystemRange: US-ASCII on WinCE, ISO-8859-1 elsewhere, one byte per
        /// character.
        /// </summary>
        internal static byte[] EncodeSystemBytes(string text)
        {
            byte[] result;
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                result = EncodeWithCharset(text, "US-ASCII");
            }
            else
            {
                result = EncodeWithCharset(text, "ISO-8859-1");
            }
            return result;
        }

        internal static byte[] EncodeAscii(string text)
        {
            byte[] result = BlockSizeReader.I('I', 29).GetBytes(text);
            return result;
        }

        /// <summary>
        /// Uppercase hex with no padding or prefix; negative values show their two's-complement
        /// form, so -1 gives "FFFFFFFF".
        /// </summary>
        internal static string FormatHexInt(int value)
        {
            string result = value.ToString("X");
            return result;
        }

        /// <summary>
        /// Both hex parsers read up to 16 digits as two's complement, so "FFFFFFFFFFFFFFFF" gives
        /// -1.
        /// </summary>
        internal static long ParseHexLong(string text)
        {
            long result = Int64.Parse(text, NumberStyles.HexNumber);
            return result;
        }

        internal static long ParseHexLongStrict(string text)
        {
            long result = long.Parse(text, NumberStyles.HexNumber);
            return result;
        }

        /// <summary>
        /// Appends a '\0' terminator before converting, so "ab" gives {'a', 'b', '\0'}.
        /// </summary>
        internal static char[] StringToCharArray(string text)
        {
            char[] result = (text + "\0").ToCharArray();
            return result;
        }

        /// <summary>
        /// Reads two bytes high byte first and narrows the result to short, so {0xFF, 0xFE} gives
        /// -2.
        /// </summary>
        public static short ReadInt16At(byte[] data, int offset)
        {
            short result = (short)ReadUnsignedBigEndian(data, offset, 2);
            return result;
        }

        public static short ReadInt16(byte[] data)
        {
            short result = ReadInt16At(data, 0);
            return result;
        }

        /// <summary>
        /// Narrows the 4-byte value to int, so the bytes 0x80 0x00 0x00 0x00 give int.MinValue.
        /// </summary>
        public static int ReadInt32At(byte[] data, int offset)
        {
            int result = (int)ReadUnsignedBigEndian(data, offset, 4);
            return result;
        }

        public static int ReadInt32(byte[] data)
        {
            int result = ReadInt32At(data, 0);
            return result;
        }

        public static long ReadInt64At(byte[] data, int offset)
        {
            long result = ReadUnsignedBigEndian(data, offset, 8);
            return result;
        }

        public static long ReadInt64(byte[] data)
        {
            long result = ReadInt64At(data, 0);
            return result;
        }

        /// <summary>
        /// Reads high byte first and stops at the end of data instead of throwing. A short array
        /// gives a smaller, unshifted value: {0x01, 0x02} with count 4 gives 0x0102, not
        /// 0x01020000.
        /// </summary>
        public static long ReadUnsignedBigEndian(byte[] data, int offset, int count)
        {
            long result = 0;
            while (count > 0 && offset < data.Length)
            {
                result = (result << 8) | (data[offset++] & 255);
                count--;
            }
            return result;
        }

        /// <summary>
        /// Reads from the last byte of the range back to the first, which gives a little-endian
        /// value: {0x01, 0x02} with count 2 gives 0x0201. If the range runs past the end of data,
        /// the loop never starts and 0 is returned.
        /// </summary>
        public static long ReadUnsignedLittleEndian(byte[] data, int offset, int count)
        {
            long result = 0;
            while (count > 0 && offset + count <= data.Length)
            {
                result = (result << 8) | (data[offset + count - 1] & 255);
                count--;
            }
            return result;
        }

        public static byte[] Int16ToBytes(short value)
        {
            byte[] result = LongToBytes(value, 2);
            return result;
        }

        public static byte[] Int32ToBytes(int value)
        {
            byte[] result = LongToBytes(value, 4);
            return result;
        }

        public static byte[] Int64ToBytes(long value)
        {
            byte[] result = LongToBytes(value, 8);
            return result;
        }

        /// <summary>
        /// Big-endian; LongToBytesAlt is the little-endian counterpart. The arithmetic shift fills
        /// positions beyond the value's width from its sign, so -1 with length 10 gives ten 0xFF
        /// bytes.
        /// </summary>
        public static byte[] LongToBytes(long value, int length)
        {
            byte[] result = new byte[length];
            WriteBigEndian(value, result, 0, length);
            return result;
        }

        public static byte[] LongToBytesAlt(long value, int length)
        {
            byte[] result = new byte[length];
            WriteLittleEndian(value, result, 0, length);
            return result;
        }

        public static void WriteInt16BigEndian(short value, byte[] buffer, int offset)
        {
            WriteBigEndian(value, buffer, offset, 2);
        }

        public static void WriteInt32BigEndian(int value, byte[] buffer, int offset)
        {
            WriteBigEndian(value, buffer, offset, 4);
        }

        public static void WriteInt64BigEndian(long value, byte[] buffer, int offset)
        {
            WriteBigEndian(value, buffer, offset, 8);
        }

        /// <summary>
        /// Writes the low byte at the last position and moves toward offset: 0x0102 with length 3
        /// gives {0x00, 0x01, 0x02}.
        /// </summary>
        public static void WriteBigEndian(long value, byte[] buffer, int offset, int length)
        {
            int index = offset + length - 1;
            while (index >= offset)
            {
                buffer[index] = (byte)(value & 255);
                index--;
                value >>= 8;
            }
        }

        /// <summary>
        /// Writes the low byte first: 0x0102 with length 3 gives {0x02, 0x01, 0x00}.
        /// </summary>
        public static void WriteLittleEndian(long value, byte[] buffer, int offset, int length)
        {
            int index = offset;
            int end = offset + length;
            while (index < end)
            {
                buffer[index] = (byte)(value & 255);
                index++;
                value >>= 8;
            }
        }

        /// <summary>
        /// Puts the separator between elements only. Unlike JoinStrings, a null parts array throws,
        /// and null elements are concatenated as empty strings.
        /// </summary>
        public static string JoinWithSeparator(string[] parts, string separator)
        {
            TextBuilder builder = new TextBuilder();
            int index = 0;
            while (index < parts.Length)
            {
                builder.AppendString(parts[index] + (index < parts.Length - 1 ? separator : ""));
                index++;
            }
            string result = builder.ToString();
            return result;
        }

        public static bool IsNullOrEmpty(string text)
        {
            bool result = text == null || text.Length <= 0;
            return result;
        }

        /// <summary>
        /// Returns a new random GUID on every call, in the default hyphenated 36-character form;
        /// the result has nothing to do with the runtime.
        /// </summary>
        public static string GetDotNetFrameworkLabel()
        {
            string result = Guid.NewGuid().ToString();
            return result;
        }

        /// <summary>
        /// new Guid(byte[]) needs exactly 16 bytes and throws ArgumentException for any other
        /// length; null or empty input returns "" before that point.
        /// </summary>
        public static string GuidFromBytes(byte[] data)
        {
            string result;
            if (data == null || data.Length <= 0)
            {
                result = "";
            }
            else
            {
                result = new Guid(data).ToString();
            }
            return result;
        }

        /// <summary>
        /// Parses the GUID text and returns its 16 bytes in Guid.ToByteArray order, where the first
        /// three fields are little-endian, so GuidFromBytes on the result gives back the same GUID
        /// value.
        /// </summary>
        public static byte[] GuidToBytes(string text)
        {
            byte[] result;
            if (IsNullOrEmpty(text))
            {
                result = EmptyBytes;
            }
            else
            {
                Guid guid = new Guid(text);
                result = guid.ToByteArray();
            }
            return result;
        }

        /// <summary>
        /// Both arrays must be non-null; the result holds the first array followed by the second.
        /// </summary>
        public static byte[] ConcatBytes(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Array.Copy(first, 0, result, 0, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }

        /// <summary>
        /// Replaces each occurrence of the value enclosed by delimiter on both sides: "a|x|b" with
        /// "x", "|" and "-" gives "a-b".
        /// </summary>
        public static string WrapAndJoin(string text, string value, string delimiter, string replacement)
        {
            string result = text.Replace(delimiter + value + delimiter, replacement);
            return result;
        }
    }
}
