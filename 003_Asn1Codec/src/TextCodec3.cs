/*
 * Static helpers that convert between strings, bytes and numbers: charset encoding and decoding
 * with alias resolution, PEM-style BEGIN/END framing, header-value lookup, hex formatting,
 * fixed-width integer packing, and string splitting and joining. Most byte-level transforms build
 * a fresh StreamCodec for each call, set its input, operation and options, run it and read its
 * result, turning an OpmlException into an empty array. Text variants first turn the string into
 * bytes with EncodeDefault, EncodeUtf8Bytes or EncodeAsciiOrLatin1Bytes, run a byte transform,
 * then decode the result with the matching decoder. Shared state is limited to the static marker
 * arrays and SupportedEncodings, filled once at type initialization; no method reads or writes
 * instance state.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
namespace Asn1Codec {
/// <summary>
/// Every member used here is static, so callers reach them through the type name; shared constants
/// such as EmptyBytes, NewLine and CrLfBytes come from ProtocolConstants.
/// </summary>
internal class TextCodec3 : ProtocolConstants {
    internal const string Utf8Name = "UTF-8";
    internal const string EmptyName = "Unicode";
    internal const string AsciiName = "US-ASCII";
    internal const string Latin1Name = "ISO-8859-1";
    internal const string Iso2022JpName = "ISO-2022-JP";
    internal const string ShiftJisName = "SJIS";
    internal const string EucJpName = "EUC-JP";
    internal const string DefaultCharsetName = "US-ASCII";
    internal const int ModeZero = 0;
    internal const int ModeOne = 1;
    internal const int ModeTwo = 2;
    /// <summary>
    /// Built at type initialization through EncodeAsciiOrLatin1Bytes, so the bytes come from
    /// US-ASCII on WinCE and ISO-8859-1 elsewhere; for these pure-ASCII markers both give the same
    /// bytes.
    /// </summary>
    internal static byte[] CertificateBeginMarker = TextCodec3.EncodeAsciiOrLatin1Bytes("-----BEGIN CERTIFICATE-----");
    internal static byte[] CertificateEndMarker = TextCodec3.EncodeAsciiOrLatin1Bytes("-----END CERTIFICATE-----");
    /// <summary>
    /// Order matters: DecodeFirstSupported tries these names in sequence and returns the first one
    /// whose round trip reproduces the input.
    /// </summary>
    internal static System.String[] SupportedEncodings = {TextCodec3.Iso2022JpName, "UTF-8", "SHIFT_JIS", "EUC-JP"};
    internal System.String ReservedText;
    /// <summary>
    /// Picks an encoding by round trip: each name in SupportedEncodings is used to decode the bytes
    /// and then to re-encode the text, and the first name whose output matches the input byte for
    /// byte (BytesEqual) is returned. If none match, the result is "". Failures in
    /// DecodeWithEncoding or EncodeWithCharset surface as OpmlException and are not caught here.
    /// </summary>
    public static System.String DecodeFirstSupported(byte[] s) {
        for(var i = 0; i < TextCodec3.SupportedEncodings.Length; i++) {
            var text = TextCodec3.DecodeWithEncoding(s, TextCodec3.SupportedEncodings[i]);
            if(true == TextCodec3.BytesEqual(s, TextCodec3.EncodeWithCharset(text, TextCodec3.SupportedEncodings[i]))) {
                return TextCodec3.SupportedEncodings[i];
            }
        }
        return "";
    }
    public static long UnixTimeSeconds() {
        // Division binds tighter than &, so this computes (millis / 1000) & 0xffffffff, which
        // keeps the result in 0..4294967295.
        var truncatedSeconds = ArrayCopier.GetTimeMillis() / 1000L & 0xffffffffL; // truncate to unsigned 32bit
        return truncatedSeconds;
    }
    public static System.String NullToEmptyText ( System.String s ) {
        // Return the supplied string unless it is null, in which case return "".
        return s == null ? "" : s;
    }
    public static byte[] NullToEmptyBytes ( byte[] s ) {
        // Return the supplied byte[] unless it is null, in which case return an empty byte[] (length 0).
        return s == null ? ProtocolConstants.EmptyBytes : s;
    }
    public static System.String NullToEmptyString ( System.String s ) {
        return s == null ? "" : s;
    }
    public static byte[] CopyBytesOrEmpty(byte[] s) {
        // CopyRange always allocates a new array, so the caller gets a copy rather than the input
        // array itself.
        return s == null ? ProtocolConstants.EmptyBytes : TextCodec3.CopyRange(s, 0, s.Length);
    }
    /// <summary>
    /// Clamps the requested window into the array instead of throwing. For example, with a 10-byte
    /// array, i = 8 and length = 5 gives length 2 and copies bytes 8 and 9; i = -3 becomes 0; i =
    /// 12 becomes 10, and length then shrinks to 0, giving an empty array.
    /// </summary>
    public static byte[] CopySegment(byte[] s, int i, int length) {
        if (s == null)
            return ProtocolConstants.EmptyBytes;
        if (i < 0)
            i = 0;
        if (i > s.Length)
            i = s.Length;
        if (length < 0)
            length = 0;
        // This step runs after i has been clamped, so s.Length - i is never negative.
        if ((i + length) > s.Length)
            length = s.Length - i;
        return TextCodec3.CopyRange(s, i, length);
    }
    private static byte[] CopyRange(byte[] s, int i, int length) {
        var bytes = new byte[length];
        HashtableUtil.CopyArray(s, i, bytes, 0, length);
        return bytes;
    }
    internal static byte[] EncodeAscii(System.String s) {
        return s == null ? ProtocolConstants.EmptyBytes : TextCodec3.EncodeDefault(s);
    }
    /// <summary>
    /// Drops every trailing CR and LF, then appends ProtocolConstants.NewLine exactly once. For
    /// example, "abc\r\n\r\n" and "abc" both become "abc" followed by NewLine. Null, empty or
    /// all-line-break input gives "".
    /// </summary>
    internal static System.String TrimLastLineBreak(System.String str) {
        if (str == null || 0 == StringLengthHelper.LengthOf<System.String>(str,736,707)) return "";
        var i = StringLengthHelper.LengthOf<System.String>(str,107,72)-1;
        while (i >= 0){
            if (!(CryptoHelpers.GetCharAt<System.String>(str,i,335,356) == '\r' || CryptoHelpers.GetCharAt<System.String>(str,i,34,9) == '\n')) {
                // i is the last character that is not a line break, so the slice ends at i+1,
                // which is exclusive.
                return AtomFeed.ConcatValues<System.String, System.String>(TextCodec3.SubstringRange(str, 0, i+1), ProtocolConstants.NewLine, 312, 257);
            }
            --i;
        }
        return "";
    }
    /// <summary>
    /// Returns the value of a named header from a block of header lines, joining folded
    /// continuation lines. The search runs on a lowercased copy, but the name itself is not
    /// lowercased here, so callers must pass it in lowercase for a match. Slices are cut from the
    /// original headers, so the value keeps its case.
    /// </summary>
    internal static System.String GetHeaderValue(System.String headers, System.String name) {
        var tmpHeaders = FileServer.ToLowerText<System.String>(headers, 876, '\u0360');
        name = AtomFeed.ConcatValues<System.String, System.String>(name, ": ", 999, 990);

        // If MatchStrings accepts the lowercased headers and name, the value search starts at
        // offset 0. Otherwise the name is looked for after a line break, and 2 is added to step
        // over a two-character break, so a miss (-1) becomes 1, which the next check treats as not
        // found.
        var index = TripleDesHelper.MatchStrings<System.String, System.String>(tmpHeaders, name, 69, 118)
            ? 0
            : nsoftware.core.CHTTPContextWrapper.IndexOfString<System.String, System.String>(tmpHeaders, AtomFeed.ConcatValues<System.String, System.String>(ProtocolConstants.NewLine, name, 28, 37), 812, '\u0307') + 2;
        if (-1 == index || 1 == index)
            return "";

        // name already includes ": ", so index now points just past the separator, at the first
        // character of the value.
        index += StringLengthHelper.LengthOf<System.String>(name, 450, 481);
        var responseValues = new TextBuilder();

        while(true) {
            // Line breaks are found in the lowercased copy, whose positions match the original
            // string.
            var value_index = RequestOptions.FindIndex<System.String, System.String>(tmpHeaders, ProtocolConstants.NewLine, index, '\u01A6', '\u01D6');
            responseValues.Append(value_index == -1 ? TextCodec3.SubstringFrom(headers, index) : TextCodec3.SubstringRange(headers, index, value_index));

            // Moving index past the two-character break means a continuation line's leading space
            // or tab is kept. With CRLF breaks, "host: a\r\n b\r\nx: y" looked up as "host" yields
            // "a" + " b" = "a b".
            index = value_index+2;

            // The loop continues only when the next line starts with a space or tab (a folded
            // line); the end of the text or any other character stops it.
            if (value_index == -1
                || value_index+2 >= StringLengthHelper.LengthOf<System.String>(headers, 452, 487)
                || (CryptoHelpers.GetCharAt<System.String>(headers, value_index+2, 115, 88) != ' '
                    && headers[value_index+2] != '\t')
                )
                break;
        }
        return responseValues.ToText();
    }
    internal static int TryParseInt(System.String s) {
        // Any parse failure returns 0, so a result of 0 cannot tell "0" apart from invalid input.
        try {
            return KeyStoreEntry.LookupTableIndex<System.String>(s, '\u03FF', 906);
        }
        catch(System.Exception) {
            return 0;
        }
    }
    internal static byte[] DecodeBase64Bytes(byte[] s) {
        // The bytes are first read as text with the default encoding, then handed to the string
        // overload.
        return TextCodec3.DecodeBase64Text(TextCodec3.DecodeDefaultText(s));
    }
    internal static byte[] DecodeBase64Text(System.String s) {
        return CtrKeystream.DecodeBase64<System.String>(s, 388, 417);
    }
    internal static byte[] ToBytesOrNull(byte[] s) {
        return TextCodec3.ConvertBytesWithFlag(s, true);
    }
    internal static byte[] ConvertBytesWithFlag(byte[] s, bool encode) {
        // s must not be null, since s.Length is read before any check.
        return TextCodec3.ConvertSegmentWithFlag(s, 0, s.Length, encode);
    }
    internal static System.String DecodeUtf8Text(byte[] s) {
        // Runs the bytes through DecodeSegment, which is the flag-true transform with line length
        // 76, then reads the result with the default encoding.
        return TextCodec3.DecodeDefaultText(TextCodec3.DecodeSegment(s, 0, s.Length));
    }
    internal static byte[] DecodeSegment(byte[] s, int i, int length) {
        return TextCodec3.ConvertSegmentWithFlag(s, i, length, true);
    }
    internal static byte[] ConvertSegmentWithFlag(byte[] s, int i, int length, bool encode) {
        // Fixes the line length at 76 for every caller that goes through this path.
        return TextCodec3.RunByteCodecTransform(s, i, length, encode, 76);
    }
    /// <summary>
    /// Codec failures are swallowed: a OpmlException gives an empty array, never an exception. The
    /// encode flag is passed to SetLineBreak, so it controls line breaking in the output.
    /// </summary>
    internal static byte[] RunByteCodecTransform(byte[] s, int i, int length, bool encode, int lineLength) {
        // A new codec is created for each call, so nothing carries over between calls. All options
        // and the input range are set before Decode runs, and the output is read with GetBuffer
        // only after it succeeds.
        var base64 = new StreamCodec(null, new object());
        base64.SetLineBreak(encode);
        base64.SetUppercaseHex(false);
        base64.SetInputRange(s, i, length);
        base64.SetOperation(1);
        base64.SetLineLength(lineLength);
        try {
            base64.Decode();
        }
        catch(OpmlException)
        {
            return ProtocolConstants.EmptyBytes;
        }
        return base64.GetBuffer();
    }
    internal static System.String EncodeTextWithMode(int m, System.String s) {
        // Round trip in the default encoding: string to bytes with EncodeDefault, transform with
        // mode m, then bytes back to string with DecodeDefaultText.
        return TextCodec3.DecodeDefaultText(TextCodec3.EncodeBytesWithMode(m, TextCodec3.EncodeDefault(s)));
    }
    internal static System.String EncodeUnicodeWithMode(int m, System.String s) {
        // Same as EncodeTextWithMode, but the input bytes come from EncodeUtf8Bytes and the output
        // goes through TrimNulTerminator, which drops one trailing zero byte before decoding.
        return TextCodec3.TrimNulTerminator(TextCodec3.EncodeBytesWithMode(m, TextCodec3.EncodeUtf8Bytes(s)));
    }
    internal static byte[] EncodeBytesWithMode(int m, byte[] s) {
        return TextCodec3.EncodeRangeWithMode(m, s, 0, s.Length);
    }
    /// <summary>
    /// Like the decode paths, a OpmlException here gives an empty array.
    /// </summary>
    internal static byte[] EncodeRangeWithMode(int m, byte[] s, int i, int length) {
        // Uses a different codec sequence from the decode paths: SetActive(false) and
        // SetResultRange before the operation, IsFlagSet to run it, and GetLevel to read the
        // output.
        var base64 = new StreamCodec(null, new object());
        base64.SetActive(false);
        base64.SetResultRange(s, i, length);
        base64.SetOperation(m);
        try {
            base64.IsFlagSet();
        }
        catch(OpmlException)
        {
            return ProtocolConstants.EmptyBytes;
        }
        return base64.GetLevel();
    }
    internal static System.String DecodeTextWithMode(int m, System.String s) {
        return TextCodec3.DecodeDefaultText(TextCodec3.DecodeBytesWithMode(m, TextCodec3.EncodeDefault(s)));
    }
    internal static System.String DecodeUnicodeWithMode(int m, System.String s) {
        return TextCodec3.TrimNulTerminator(TextCodec3.DecodeBytesWithMode(m, TextCodec3.EncodeUtf8Bytes(s)));
    }
    internal static System.String DecodeTextLineWithMode(int m, System.String s) {
        // Same byte path as DecodeTextWithMode; the decoded text is then passed with "\r\n" and ""
        // through MessageBuilder.Format before it is returned.
        return MessageBuilder.Format<System.String, System.String, System.String>(TextCodec3.DecodeDefaultText(TextCodec3.DecodeBytesWithMode(m, TextCodec3.EncodeDefault(s))), "\r\n", "", 207, '\u00AD');
    }
    internal static System.String DecodeUnicodeLineWithMode(int m, System.String s) {
        return MessageBuilder.Format<System.String, System.String, System.String>(TextCodec3.TrimNulTerminator(TextCodec3.DecodeBytesWithMode(m, TextCodec3.EncodeUtf8Bytes(s))), "\r\n", "", 4, 'f');
    }
    internal static System.String DecodeTextWithModeFlag(int m, System.String s, bool s1) {
        return TextCodec3.DecodeDefaultText(TextCodec3.DecodeBytesWithModeFlag(m, TextCodec3.EncodeDefault(s), s1));
    }
    internal static System.String DecodeUnicodeWithModeFlag(int m, System.String s, bool s1) {
        return TextCodec3.TrimNulTerminator(TextCodec3.DecodeBytesWithModeFlag(m, TextCodec3.EncodeUtf8Bytes(s), s1));
    }
    internal static byte[] DecodeBytesWithMode(int m, byte[] s) {
        return TextCodec3.DecodeRangeWithMode(m, s, 0, s.Length, false);
    }
    internal static byte[] DecodeBytesWithModeFlag(int m, byte[] s, bool s1) {
        return TextCodec3.DecodeRangeWithMode(m, s, 0, s.Length, s1);
    }
    internal static byte[] DecodeSegmentWithMode(int m, byte[] s, int i, int length) {
        return TextCodec3.DecodeRangeWithMode(m, s, i, length, false);
    }
    /// <summary>
    /// Common worker for every DecodeXxxWithMode overload; the plain overloads pass false for s1,
    /// which is forwarded to SetUppercaseHex. As in RunByteCodecTransform, an OpmlException gives
    /// an empty array.
    /// </summary>
    internal static byte[] DecodeRangeWithMode(int m, byte[] s, int i, int length, bool s1) {
        var base64 = new StreamCodec(null, new object());
        base64.SetEncodeHash(false);
        base64.SetUppercaseHex(s1);
        base64.SetInputRange( s, i, length );
        base64.SetOperation(m);
        try {
            base64.Decode();
        }
        catch(OpmlException)
        {
            return ProtocolConstants.EmptyBytes;
        }
        return base64.GetBuffer();
    }
    /// <summary>
    /// Packs length bytes starting at i into an int. For {0x01, 0x02}, little-endian gives 0x0201 =
    /// 513 and big-endian gives 0x0102 = 258. In little-endian mode each byte is shifted by 8*n, so
    /// with length up to 4 every byte lands in its own octet.
    /// </summary>
    internal static int ReadIntLittleOrBig(byte[] s, int i, int length, bool littleEndian) {
        var integer = 0;
        if (littleEndian) {
            for (var n = 0; n < length; n++) {
                integer |= (s[i++] & 255) << (8 * n);
            }
        } else {
            // Each step shifts earlier bytes left, so with more than four bytes only the last four
            // remain in the int.
            while (length-- > 0) {
                integer = (integer << 8) | (s[i++] & 255);
            }
        }
        return integer;
    }
    internal static int ReadInt32 ( byte[] s, int i, int length ) {
        return TextCodec3.ReadIntLittleOrBig(s, i, length, false);
    }
    /// <summary>
    /// Reads most significant byte first into a long, so {0x01, 0x00, 0x00} gives 65536; bytes
    /// beyond the eighth push the earliest ones out.
    /// </summary>
    internal static long ReadInt64Big(byte[] s, int i, int length) {
        var integer = 0L;
        while (length-- > 0) {
            integer = (integer << 8) | (s[i++] & 255);
        }
        return integer;
    }
    /// <summary>
    /// Accepts zero and any positive value. A negative result skips the return and falls through to
    /// the throw with the message that quotes the input. A parse exception replaces that message
    /// with the error text. Either way the caller gets OpmlException 202.
    /// </summary>
    internal static int ParsePositiveInt(System.String s) {
        var message = MessageBuilder.Format<System.String, System.String, System.String>("Invalid argument: could not parse a positive integer value from \"", s, "\".", 793, '\u0378');
        try {
            var n = KeyStoreEntry.LookupTableIndex<System.String>(s, '\u03AE', 987);
            if (n >= 0) return n;
        } catch (System.Exception e) {
            message = AtomFeed.ConcatValues<System.String, System.String>("Error parsing positive integer: ", OpmlException.GetErrorText(e), 246, 207);
        }
        throw new OpmlException ( 202, message );
    }
    /// <summary>
    /// The input is trimmed before parsing, so " 42 " gives 42. Any failure throws OpmlException
    /// 202.
    /// </summary>
    internal static int ParseIntOrThrow(System.String s) {
        try {
            return KeyStoreEntry.LookupTableIndex<System.String>(nsoftware.core.CHTTPContextWrapper.TrimString<System.String>(s, '\u0138', 273), '\u00B5', 192);
        }
        catch (System.Exception e) {
            throw new OpmlException ( 202, AtomFeed.ConcatValues<System.String, System.String>("Error parsing integer: ", OpmlException.GetErrorText(e), 597, 620) );
        }
    }
    /// <summary>
    /// Writes value in the fewest bytes (at least one), least significant byte first. The loop
    /// drops high-order zero bytes: 0x1234 gives {0x34, 0x12}, 0 gives {0x00}, and any negative
    /// value keeps all four bytes because its top byte is non-zero.
    /// </summary>
    internal static byte[] IntToMinimalBytes(int value) {
        var numBytes  = 4;
        // 0xff000000 does not fit in int, so this is a uint, and the & in the loop is done in
        // long. That keeps the top-byte test correct for negative values.
        var mask = 0xff000000;
        while (numBytes > 1 && 0 == (mask & value)) {
            --numBytes;
            mask >>= 8;
        }

        var buffer = new byte[numBytes];
        for (var n = 0; n < numBytes; n++) {
            buffer[n] = (byte) value;
            value >>= 8;
        }
        return buffer;
    }
    /// <summary>
    /// Writes the low numBytes bytes of value, most significant first, with numBytes capped at 4 by
    /// ClampHelper.Min. For 0x010203, numBytes 3 gives {0x01, 0x02, 0x03}, and numBytes 2 gives
    /// {0x02, 0x03}, dropping the high byte.
    /// </summary>
    internal static byte[] IntToBigEndianBytes(int value, int numBytes) {
        numBytes = ClampHelper.Min(numBytes, 4, '\u025B', 626);

        var buffer = new byte[numBytes];
        var n = 0;
        while (n < numBytes) {
            buffer[numBytes - (n++) - 1] = (byte) (value & 0xff);
            value >>= 8;
        }
        return buffer;
    }
    /// <summary>
    /// Reads at most 4 bytes, and never past the end of s, most significant byte first, so reading
    /// past the array end is avoided by shortening the count.
    /// </summary>
    internal static int ReadBigEndianInt(byte[] s, int i, int length) {
        length = ClampHelper.Min(length, 4, '\u011F', 310);
        length = ClampHelper.Min(length, s.Length - i, '\u0160', 329);
        var n = 0;
        for (var m = i; m < i + length; m++) {
            n = (n << 8) | (s[m] & 255);
        }
        return n;
    }
    /// <summary>
    /// Produces exactly two uppercase hex characters. A single digit is padded with "0", so 10
    /// gives "0A". Longer output keeps its first two characters, so if FormatIntHex gives "1AB",
    /// the result is "1A". Any exception becomes OpmlException 202.
    /// </summary>
    internal static System.String FormatHexByte(int d) {
        try {
            var str = GeneralSettings.ToUpperText<System.String>(TextCodec3.FormatIntHex(d), '\u01F1', 431);
            if (StringLengthHelper.LengthOf<System.String>(str,176,147) > 2) {
                return TextCodec3.SubstringRange(str, 0, 2);
            }
            return (StringLengthHelper.LengthOf<System.String>(str,837,870) < 2) ? AtomFeed.ConcatValues<System.String, System.String>("0", str, 95, 102) : str;
        }
        catch (System.Exception) {
            throw new OpmlException(202, "Invalid argument.");
        }
    }
    internal static System.String FormatHexBytes(byte[] s) {
        return TextCodec3.JoinHexBytes(s, " ");
    }
    /// <summary>
    /// The separator goes between bytes only, so {0x0A, 0xFF} with " " gives "0A FF". Null input
    /// gives "".
    /// </summary>
    internal static System.String JoinHexBytes(byte[] s, System.String separator) {
        if (s == null)
            return "";
        var strBuff = new TextBuilder();
        for (var n = 0; n < s.Length; n++) {
            strBuff.Append(TextCodec3.FormatHexByte(s[n]));
            if (n < s.Length - 1)
                strBuff.Append(separator);
        }
        return strBuff.ToText();
    }
    public static byte[] ExtractCertificate(byte[] s) {
        return TextCodec3.UnwrapPemBlock(s, "CERTIFICATE");
    }
    internal static byte[] WrapCertificate(byte[] s) {
        return TextCodec3.WrapPemBlock(s, "CERTIFICATE");
    }
    internal static byte[] WrapPemBlock(byte[] s, System.String name) {
        // These overloads fill in defaults step by step: 5 dashes, no end-of-line marker and line
        // length 72.
        return TextCodec3.WrapPemBlock(s, name, 5);
    }
    internal static byte[] WrapPemBlock(byte[] s, System.String name, int s1) {
        return TextCodec3.WrapPemBlock(s, name, s1, "");
    }
    internal static byte[] WrapPemBlock(byte[] s, System.String name, int s1, System.String eolMarker) {
        return TextCodec3.WrapPemBlock(s, name, s1, 72, eolMarker);
    }
    /// <summary>
    /// Frames the data between BEGIN and END lines. s1 sets the number of dashes on each side, and
    /// 5 - s1 spaces pad between the dashes and the label. With s1 = 5 the first line is
    /// "-----BEGIN CERTIFICATE-----\r\n"; with s1 = 3 it is "---  BEGIN CERTIFICATE  ---\r\n".
    /// Empty or null data gives an empty array.
    /// </summary>
    internal static byte[] WrapPemBlock(byte[] s, System.String name, int s1, int length_1, System.String eolMarker) {
        if (s == null || s.Length == 0) return ProtocolConstants.EmptyBytes;

        // A non-empty eolMarker is written right after the BEGIN line, so it is made to end in
        // CRLF to keep the next data on its own line.
        if (eolMarker == null) {
            eolMarker = "";
        } else if (StringLengthHelper.LengthOf<System.String>(eolMarker, 390, 421) > 0) {
            if (!Poly1305Mac.EndsWithText<System.String, System.String>(eolMarker, "\r\n", '\u0123', '\u010B')) {
                eolMarker = AtomFeed.ConcatValues<System.String, System.String>(eolMarker, "\r\n", 458, 499);
            }
        }
        var dashes = "";
        var ch1 = "";
        for (var i = 0; i < s1; i++) {
            dashes = NumberBlock.JoinPair<object, object>(dashes, '-', 888, 829);
        }
        for (var i = s1; i < 5; i++) {
            ch1 = NumberBlock.JoinPair<object, object>(ch1, ' ', 849, 788);
        }

        var ch2 = TextCodec3.EncodeAsciiOrLatin1Bytes(NamespaceXmlWriter.JoinStrings(new System.String[] { dashes, ch1, "BEGIN ", GeneralSettings.ToUpperText<System.String>(name, '\u012F', 369), ch1, dashes, "\r\n" }, 923, '\u03C9'));
        var ch3 = TextCodec3.EncodeAsciiOrLatin1Bytes(NamespaceXmlWriter.JoinStrings(new System.String[] { dashes, ch1, "END ", GeneralSettings.ToUpperText<System.String>(name, '\u0171', 303), ch1, dashes, "\r\n" }, 702, '\u02EC'));
        byte[] bytes;
        // Data with a byte above 127 in its first 5000 bytes is run through StreamCodec operation
        // 1 with the chosen line length. Other data is written as is. Unlike the other codec
        // paths, an exception from Decode here is not caught.
        if (TextCodec3.HasNonAsciiByte(s)) {
            var base64 = new StreamCodec(null, new object());
            base64.SetInputRange(s, 0, s.Length);
            base64.SetOperation(1);
            base64.SetLineLength(length_1);
            base64.Decode();
            s = base64.GetBuffer();
        }
        // A CRLF is added only when the body does not already end with one, so the END line always
        // starts on a new line.
        bytes = ByteBuffer3.EndsWith(s, ProtocolConstants.CrLfBytes) ? ProtocolConstants.EmptyBytes : ProtocolConstants.CrLfBytes;
        var byte_out = new ByteBuffer3().AppendBytes(ch2).AppendText(eolMarker).AppendBytes(s).AppendBytes(bytes).AppendBytes(ch3).ToArray();
        return byte_out;
    }
    /// <summary>
    /// Only the first 5000 bytes are examined, so a high byte later in the array is not detected.
    /// UnwrapPemBlock applies the same test when deciding whether to decode.
    /// </summary>
    internal static bool HasNonAsciiByte(byte[] s) {
        var length = ClampHelper.Min(5000, s.Length, '\u0322', 779);
        var i = 0;
        while (i < length) {
            if (s[i] > 127) {
                return true;
            }
            i++;
        }
        return false;
    }
    /// <summary>
    /// This is a range check. It accepts tab, LF, CR and space, plus every byte from 43 ('+')
    /// through 122 ('z'), so characters such as '&lt;' or '_' in that range also pass. An empty
    /// array returns true.
    /// </summary>
    internal static bool LooksLikeText(byte[] s) {
        // check if it's all b64-like chars.
        var n = 0;
        while (n < s.Length) {
            var num = s[n] & 255;
            if ((num < 43 && num != 32 && num != 13 && num != 10 && num != 9) || num > 122) {
                return false;
            }
            ++n;
        }
        return true;
    }
    /// <summary>
    /// Extracts the body between "-----BEGIN X-----" and "-----END X-----", with X being the
    /// uppercased sectionHint. If the begin marker is missing, the input is read as a file name
    /// and, when that file exists, its contents are searched instead. Without a begin marker the
    /// body starts at 0, and without an end marker it runs to the end. An ASCII-only body is then
    /// decoded with DecodeBase64Bytes.
    /// </summary>
    internal static byte[] UnwrapPemBlock(byte[] s, System.String sectionHint) {
        if (s == null || s.Length == 0) {
            return ProtocolConstants.EmptyBytes;
        }
        var textPreEncap = TextCodec3.EncodeAsciiOrLatin1Bytes(MessageBuilder.Format<System.String, System.String, System.String>("-----BEGIN ", GeneralSettings.ToUpperText<System.String>(sectionHint, '\u03DB', 901), "-----", 551, '\u0246'));
        var textPostEncap = TextCodec3.EncodeAsciiOrLatin1Bytes(MessageBuilder.Format<System.String, System.String, System.String>("-----END ", GeneralSettings.ToUpperText<System.String>(sectionHint, '\u03CA', 916), "-----", 602, '\u023B'));
        var byteApprover = new ByteBuffer3();
        byteApprover.Load(s);
        var num = byteApprover.IndexOf(textPreEncap);
        if (num == -1)
        {
            var file = new ByteEncoder(TextCodec3.DecodeDefaultText(s));
            // When no such file exists, s keeps the original input, and the search below runs on
            // the same buffer again.
            if (file.Exists())
            {
                BufferedStreamBase input = null;
                try {
                    input = new InputStreamAdapter(new FileBackedStream(file));
                    s = new byte[(int) file.Length];
                    var n = 0;
                    var n2 = 0;
                    // ReadRange may return fewer bytes than asked for, so the loop keeps filling
                    // from offset n2 until it returns 0 or less.
                    while ((n = input.ReadRange(s, n2, s.Length - n2)) > 0)
                    {
                        n2 += n;
                    }
                    input.Close();
                    byteApprover.Load(s);
                } catch (System.IO.IOException) {
                    return ProtocolConstants.EmptyBytes;
                }
            }
            num = byteApprover.IndexOf(textPreEncap);
        }
        // Found: skip past the begin marker. Not found: start at offset 0, treating the whole
        // input as the body.
        num = (num >= 0 ? num + textPreEncap.Length : (num < 0 ? 0 : num));
        var end = byteApprover.IndexOfFrom(textPostEncap, num);
        // An end of -1 (not found) is below num, so the body runs to the end of s.
        if (end < num) {
            end = s.Length;
        }
        s = TextCodec3.CopySegment(s, num, end - num);
        // Mirrors WrapPemBlock: a body with no high byte in its first 5000 bytes is taken as
        // encoded text and decoded, while one with a high byte is returned raw.
        if (!TextCodec3.HasNonAsciiByte(s)) {
            s = TextCodec3.DecodeBase64Bytes(s);
        }
        return s;
    }
    internal static bool SameCertificate(byte[] s, byte[] s1) {
        // Two inputs count as the same certificate when their extracted bodies match under
        // ByteBuffer3.AreEqual, so differences in framing or in file-name input versus inline data
        // do not matter.
        return ByteBuffer3.AreEqual( TextCodec3.ExtractCertificate( s ), TextCodec3.ExtractCertificate( s1 ) );
    }
    /// <summary>
    /// Two nulls are equal. One null, or different lengths, is not equal. Otherwise the arrays are
    /// compared byte by byte.
    /// </summary>
    internal static bool BytesEqual(byte[] s, byte[] s1) {
        if (s != null || s1 != null) {
            if (s != null && s1 != null && s.Length == s1.Length) {
                for (var n = 0; n < s.Length; n++) {
                    if (s[n] != s1[n]) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        return true;
    }
    /// <summary>
    /// Turns CR, LF, CRLF and LFCR each into a single "\r\n", and collapses whitespace. Spaces and
    /// tabs are dropped at the start, right after a line break, or after another space; otherwise
    /// one space is written. For example, "a \t b\nc" becomes "a b\r\nc", and "\r\r" stays two line
    /// breaks. str must not be null.
    /// </summary>
    internal static System.String NormalizeLineEndings(System.String str) {
        var sb = new System.Text.StringBuilder();
        // c holds the previous character that counts for pairing. '\0' means "nothing to pair
        // with", which both ends a CR/LF pair and marks a space as already written.
        char c = '\0';
        for (var i = 0; i < str.Length; ++i) {
            var ch1 = str[i];
            switch (ch1) {
                case '\n': {
                    // The second half of a CRLF or LFCR pair is swallowed, and c is reset so that
                    // a following CR or LF starts a new break.
                    if (c == '\r') {
                        c = '\0';
                        continue;
                    }
                    sb.Append("\r\n");
                    break;
                }
                case '\r': {
                    if (c == '\n') {
                        c = '\0';
                        continue;
                    }
                    sb.Append("\r\n");
                    break;
                }
                case '\t':
                case ' ': {
                    if (c == '\r' || c == '\n' || c == '\0') {
                        c = '\0';
                        continue;
                    }
                    sb.Append(' ');
                    c = '\0';
                    continue;
                }
                default: {
                    sb.Append(ch1);
                    break;
                }
            }
            c = ch1;
        }
        return sb.ToString();
    }
    /// <summary>
    /// Trims any characters in delims from both ends. For example, "--a-b--" with {'-'} gives
    /// "a-b". If every character is a delimiter, start and n3 keep their initial values and the
    /// whole string comes back unchanged. Null or empty s gives "", and null or empty delims
    /// returns s unchanged.
    /// </summary>
    public static System.String TrimAfterAnyChar(System.String s, char[] delims) {
        if (TextCodec3.IsNullOrShort(s)) {
            return "";
        }
        if (delims == null || delims.Length == 0) {
            return s;
        }
        var start = 0;
        for (var n2 = 0; n2 < StringLengthHelper.LengthOf<System.String>(s, 10, 41); n2++) {
            var c = CryptoHelpers.GetCharAt<System.String>(s, n2, 892, 855);
            var b = false;
            for (var j = 0; j < delims.Length; j++) {
                if (c == delims[j]) {
                    b = true;
                    break;
                }
            }
            if (!b) {
                start = n2;
                break;
            }
        }
        var n3 = StringLengthHelper.LengthOf<System.String>(s, 941, 910) - 1;
        for (var j = StringLengthHelper.LengthOf<System.String>(s, 850, 881) - 1; j >= 0; j--) {
            var c2 = CryptoHelpers.GetCharAt<System.String>(s, j, 252, 215);
            var b2 = false;
            for (var k = 0; k < delims.Length; ++k) {
                if (c2 == delims[k]) {
                    b2 = true;
                    break;
                }
            }
            if (!b2) {
                n3 = j;
                break;
            }
        }
        return TextCodec3.SubstringRange(s, start, n3 + 1);
    }
    /// <summary>
    /// Rounds n up to the next multiple of n2: (10, 4) gives 12 and (12, 4) gives 12. C# remainder
    /// keeps the sign of n, so (-5, 4) gives 0. n2 = 0 throws DivideByZeroException.
    /// </summary>
    public static int RoundUpToMultiple(int n, int n2) {
        var n3 = n % n2;
        return (n3 == 0) ? n : (n + (n2 - n3));
    }
    public static System.String JoinStrings(System.String s, System.String[] array) {
        return TextCodec3.JoinStrings(s, array, 0, array == null ? 0 : array.Length);
    }
    /// <summary>
    /// n is capped at array.Length - offset and the loop runs from offset to offset + n. The
    /// separator is skipped only before the first element taken.
    /// </summary>
    public static System.String JoinStrings(System.String s, System.String[] array, int offset, int n) {
        if (array == null)
            return "";
        // n becomes the exclusive end index. For {"a","b","c"} with offset 1 and n 5, the end is
        // min(5, 2) + 1 = 3, giving "b" + s + "c".
        n = ClampHelper.Min(n, array.Length - offset, '{', 82) + offset;
        int first = offset;
        var strBuff = new TextBuilder();
        while (offset < n) {
            if (offset != first) {
                strBuff.Append(s);
            }
            strBuff.Append(array[offset]);
            ++offset;
        }
        return strBuff.ToText();
    }
    /// <summary>
    /// Splits on any single character of delims. s2 trims whitespace from each piece, and s3 keeps
    /// empty pieces. For example, "a, ,b" with "," and s2 true, s3 false gives {"a","b"}, because
    /// the trimmed middle piece is empty. Null or empty content gives an empty array whatever the
    /// flags.
    /// </summary>
    public static System.String[] SplitString(System.String content, System.String delims, bool s2, bool s3) {
        if (content == null || StringLengthHelper.LengthOf<System.String>(content, 48, 19) == 0) {
            return new string[0];
        }

        char[] chars = ReadWriteBuffer.ToCharBuffer<System.String>(content, 934, '\u03BE');
        char[] delimChars = ReadWriteBuffer.ToCharBuffer<System.String>(delims, 748, '\u02F4');
        var parts = new NamespaceList();
        var pos = 0;
        for (var n5 = 0; n5 < chars.Length; n5++) {
            for (var j = 0; j < delimChars.Length; j++) {
                if (chars[n5] != delimChars[j]) continue;

                var first = pos;
                var last = n5;
                if (s2) {
                    // The trimming bounds stop when first meets last, so an all-whitespace piece
                    // ends as an empty range rather than crossing over.
                    while (first < last && CharClassifier.IsWhiteSpace(chars[first], '\u020F', 631)) {
                        first++;
                    }
                    while (first < last && CharClassifier.IsWhiteSpace(chars[last - 1], '\u032D', 853)) {
                        last--;
                    }
                }
                if (first != last || s3) {
                    DavLockEntry.AddAndGetIndex<System.Collections.ArrayList, object>(parts, TextCodec3.SubstringRange(content, first, last), '\u0324', 820);
                }
                pos = n5 + 1;
                break;
            }
        }

        // Text after the last delimiter is added only when some remains. For "a," with s3 true,
        // pos equals the length, so the result is {"a"} with no trailing empty piece.
        if (pos < StringLengthHelper.LengthOf<System.String>(content, 141, 174)) {
            var str3 = TextCodec3.SubstringFrom(content, pos);
            if (s2) {
                str3 = nsoftware.core.CHTTPContextWrapper.TrimString<System.String>(str3, '\u0329', 768);
            }
            if (StringLengthHelper.LengthOf<System.String>(str3, 592, 627) > 0 || s3) {
                parts.Add(str3);
            }
        }
        return (System.String[]) parts.ToArray(typeof(System.String));
    }

    public static System.String[] SplitString(System.String s, System.String s2, bool s3) {
        return TextCodec3.SplitString(s, s2, s3, false);
    }

    public static System.String[] SplitString(System.String s, System.String s2) {
        return TextCodec3.SplitString(s, s2, false);
    }

    public static int IndexOfObject(object[] array, object obj) {
        for (var i = 0; i < array.Length; i++) {
            // Equality is decided by HeaderField.AreObjectsEqual. The first matching index is
            // returned, or -1. array must not be null.
            if (HeaderField.AreObjectsEqual<object, object>(obj, array[i], 424, 483)) {
                return i;
            }
        }
        return -1;
    }

    public static bool ContainsObject(object[] array, object obj) {
        return TextCodec3.IndexOfObject(array, obj) >= 0;
    }

    public static bool ContainedInBoth(object[] key, object[] value, object s) {
        return TextCodec3.ContainsObject(key, s) && TextCodec3.ContainsObject(value, s);
    }

    public static System.String CapitalizeFirst(System.String s) {
        // Uppercases only the first character and leaves the rest as given.
        return AtomFeed.ConcatValues<System.String, System.String>(GeneralSettings.ToUpperText<System.String>(TextCodec3.SubstringRange(s, 0, 1), 'C', 29), TextCodec3.SubstringFrom(s, 1), 253, 196);
    }

    public static long ParseLongDecimal(System.String str) {
        return TextCodec3.ParseLongRadix(str, 10);
    }

    public static long ParseLongRadix(System.String str, int num) {
        // Only radix 16 changes behavior, selecting HexNumber style. Every other radix, such as 8
        // or 2, is parsed with decimal Integer style.
        return ConnectionBase.ParseLong<System.String>(str, num == 16 ? System.Globalization.NumberStyles.HexNumber : System.Globalization.NumberStyles.Integer, 'L', '\u0019');
    }
    internal static System.String BytesToText(byte[] s) {
        // BytesToText and TextToBytes run StreamCodec mode 8 in opposite directions, using the
        // platform's ASCII or Latin-1 choice for the text side.
        return TextCodec3.DecodeAsciiOrLatin1(TextCodec3.DecodeBytesWithMode(8, s));
    }
    internal static byte[] TextToBytes(System.String s) {
        return TextCodec3.EncodeBytesWithMode(8, TextCodec3.EncodeAsciiOrLatin1Bytes(s));
    }

    internal static System.String LongToHexText(long l, int i) {
        // The long is first laid out as i bytes with LongToBytesSized, most significant byte
        // first, then transformed with mode 8 and read as default-encoded text.
        return TextCodec3.DecodeDefaultText( TextCodec3.DecodeBytesWithMode( 8, TextCodec3.LongToBytesSized(l, i) ) );
    }
    internal static System.String LongToHexText(long l, int i, bool b) {
        return TextCodec3.DecodeDefaultText( StreamCodec.EncodeHexBytes( TextCodec3.LongToBytesSized(l, i), b ) );
    }
    /// <summary>
    /// Accepts only 'a'-'f', 'A'-'F' and '0'-'9'. An empty array returns true.
    /// </summary>
    internal static bool IsHexBytes(byte[] s) {
        var value = 97;
        var value2 = 102;
        var value3 = 65;
        var value4 = 70;
        var value5 = 48;
        var value6 = 57;
        for (var i = 0; i < s.Length; i++)
        {
            var b = s[i] & 0xFF;
            if ((b < value || b > value2) && (b < value3 || b > value4) && (b < value5 || b > value6))
            {
                return false;
            }
        }
        return true;
    }
    public static char TextBuilderCharAt(TextBuilder builder, int i) {
        return builder.CharAt(i);
    }

    public static System.String TextBuilderSubstring(TextBuilder builder, int start, int end) {
        // end is exclusive; the range is turned into a start and length for ToTextRange.
        return builder.ToTextRange(start, end - start);
    }

    public static System.String TextBuilderSubstring(TextBuilder builder, int i) {
        return TextCodec3.TextBuilderSubstring(builder, i, builder.Length);
    }

    public static System.String SubstringFrom(System.String s, int i) {
        return PaddedBlock.SliceFrom<System.String>(s, i, '\u0211', 586);
    }
    public static System.String SubstringRange(System.String str, int num, int num2) {
        // num2 is an exclusive end index, so SubstringRange("hello", 1, 3) asks for "el".
        return ZipEntry.ExtractSubstring<System.String>(str, num, num2 - num, 729, '\u02E5');
    }

    public static bool EqualsIgnoreCase(System.String s, System.String s2) {
        return TextCodec3.CompareIgnoreCase(s, s2) == 0;
    }

    public static int CountOccurrences(System.String s, System.String s2) {
        return ComparableValue.CompareStrings<System.String, System.String>(s, s2, 1003, 910);
    }

    public static int CompareIgnoreCase(System.String s, System.String s2) {
        return IgnoreCaseIndexer.Compare<System.String, System.String>(s, s2, System.StringComparison.OrdinalIgnoreCase, '\u010E', '\u016A');
    }
    /// <summary>
    /// Any failure, including an unknown charset name, yields "", while DecodeWithNamedCharset
    /// wraps failures in OpmlException instead.
    /// </summary>
    internal static System.String DecodeWithCharset(byte[] s, System.String s1) {
        try {
            System.Text.Encoding encoding = EncodingLookup.GetEncoding<System.String>(TextCodec3.ResolveCharsetName(s1), 112, 47);
            return TextCodec2.DecodeBytes<System.Text.Encoding>(encoding, s, 0, s.Length, '\u0106', '\u016C');
        }
        catch(System.Exception) {
            return "";
        }
    }
    internal static System.String DecodeWithNamedCharset(byte[] s, int i, int length, System.String c) {
        try {
            // A null or empty charset name falls back to the default encoding from GetOsMajor.
            if (c == null || StringLengthHelper.LengthOf<System.String>(c, 724, 759) == 0) {
                return TextCodec3.DecodeWithDefaultEncoding(s, i, length);
            }
            System.Text.Encoding encoding = EncodingLookup.GetEncoding<System.String>(TextCodec3.ResolveCharsetName(c), 114, 45);
            return TextCodec2.DecodeBytes<System.Text.Encoding>(encoding, s, i, length, '\u00A2', '\u00C8');
        }
        catch (System.Exception e) {
            throw new OpmlException ( e );
        }
    }
    /// <summary>
    /// Maps common aliases, compared in lowercase, to one canonical name, for example "EUCJP-WIN"
    /// to "euc-jp" and "UTF8" to "UTF-8". Null or empty input and any name not listed come back
    /// exactly as passed, in their original case, so "Latin1" stays "Latin1".
    /// </summary>
    protected static System.String ResolveCharsetName(System.String c) {
        if(TextCodec3.IsNullOrShort(c)) {
            return c;
        }
        var str = FileServer.ToLowerText<System.String>(c, 330, '\u0146');
        if (XmlName.AreEqual<System.String, System.String>(str, "utf8", 785, 870)) {
            return "UTF-8";
        }

        if (XmlName.AreEqual<System.String, System.String>(str, "euc", 289, 342)
            || XmlName.AreEqual<System.String, System.String>(str, "eucjp", 18, 101)
            || XmlName.AreEqual<System.String, System.String>(str, "eucjpms", 386, 501)
            || XmlName.AreEqual<System.String, System.String>(str, "eucjp-win", 953, 974)
            || XmlName.AreEqual<System.String, System.String>(str, "eucjis", 461, 442)
            || XmlName.AreEqual<System.String, System.String>(str, "euc_jp", 420, 467)
            || XmlName.AreEqual<System.String, System.String>(str, "eucjp-ms", 259, 372)
            || XmlName.AreEqual<System.String, System.String>(str, "euc-jp-ms", 1010, 901)
            || XmlName.AreEqual<System.String, System.String>(str, "euc-jis-2004", 874, 797)
            || XmlName.AreEqual<System.String, System.String>(str, "euc-jp-open", 308, 323)
            || XmlName.AreEqual<System.String, System.String>(str, "ujis", 243, 132)
        ) {
            return "euc-jp";
        }

        if (XmlName.AreEqual<System.String, System.String>(str, "cp932", 588, 571)
            || XmlName.AreEqual<System.String, System.String>(str, "ms932", 139, 252)
            || XmlName.AreEqual<System.String, System.String>(str, "windows-31j", 218, 173)
            || XmlName.AreEqual<System.String, System.String>(str, "cswindows31j", 540, 619)
            || XmlName.AreEqual<System.String, System.String>(str, "sjis-win", 149, 226)
            || XmlName.AreEqual<System.String, System.String>(str, "shift_jis-2004", 161, 214)
            || XmlName.AreEqual<System.String, System.String>(str, "jis_c6220-1969-jp", 962, 949)
        ) {
            return "shift_jis";
        }

        if (XmlName.AreEqual<System.String, System.String>(str, "iso-2022-jp-1", 187, 204)
            || XmlName.AreEqual<System.String, System.String>(str, "iso-2022-jp-2", 476, 427)
            || XmlName.AreEqual<System.String, System.String>(str, "iso-2022-jp-ms", 521, 638)
            || XmlName.AreEqual<System.String, System.String>(str, "jis", 720, 679)
            || XmlName.AreEqual<System.String, System.String>(str, "jis-ms", 577, 566)
        ) {
            return "iso-2022-jp";
        }

        if (XmlName.AreEqual<System.String, System.String>(str, "ansi_x3.110-1983", 734, 681)
            || XmlName.AreEqual<System.String, System.String>(str, "iso-ir-99", 675, 724)
            || XmlName.AreEqual<System.String, System.String>(str, "csa_t500-1983", 912, 999)
            || XmlName.AreEqual<System.String, System.String>(str, "naplps", 764, 651)
            || str.Equals("csiso99naplps")
        ) {
            return "us-ascii";
        }

        if (str.Equals("8bit")) {
            return "ISO-8859-1";
        }

        if (str.Equals("cp-850")
            || str.Equals("cp850")
        ) {
            return "cp850";
        }

        if (str.Equals("cp1252")
            || str.Equals("cp-1252")
        ) {
            return "windows-1252";
        }

        if (str.Equals("t.101-g2") || str.Equals("iso-ir-128"))
            return "UTF-8";
        return c;
    }
    internal static System.String DecodeWithEncoding(byte[] s, System.String encoding) {
        try {
            return TextCodec3.DecodeWithNamedCharset(s, 0, s.Length, encoding);
        }
        catch (System.Exception e) {
            throw new OpmlException ( e );
        }
    }
    internal static System.String DecodeDefaultText(byte[] bytes) {
        return TextCodec3.DecodeWithDefaultEncoding(bytes, 0, bytes.Length);
    }
    /// <summary>
    /// Supplies the encoding behind DecodeDefaultText, DecodeWithDefaultEncoding and EncodeDefault.
    /// </summary>
    internal static System.Text.Encoding GetOsMajor() {
        return PacketStreamReader.GetEncoding('\u0342', 893);
    }
    internal static System.String DecodeWithDefaultEncoding(byte[] bytes, int offset, int length) {
        return TextCodec2.DecodeBytes<System.Text.Encoding>(TextCodec3.GetOsMajor(), bytes, offset, length, '\u024C', '\u0226');
    }
    internal static System.String DecodeAsciiOrLatin1(byte[] b) {
        return TextCodec3.DecodeAsciiOrLatin1Range(b, 0, b.Length);
    }
    internal static System.String DecodeAsciiOrLatin1Range(byte[] bytes, int offset, int length) {
        // On WinCE the text is decoded as US-ASCII, elsewhere as ISO-8859-1;
        // EncodeAsciiOrLatin1Bytes makes the same choice.
        if (ConfigEntry2.GetPlatform<System.OperatingSystem>(NotationPacket.GetOsVersion(522, 551), 91, 37) == System.PlatformID.WinCE) {
            return TextCodec3.DecodeWithNamedCharset(bytes, offset, length, "US-ASCII");
        }
        return TextCodec3.DecodeWithNamedCharset(bytes, offset, length, "ISO-8859-1");
    }
    /// <summary>
    /// Only one trailing zero byte is dropped, so {0x41, 0, 0} still decodes with one zero at the
    /// end. The rest is read with PgpVerifier.ResolveEncoding, the same encoding EncodeUtf8Bytes
    /// uses.
    /// </summary>
    internal static System.String TrimNulTerminator(byte[] i) {
        if (i != null && i.Length > 0 && i[i.Length - 1] == 0) {
            return TextCodec3.DecodeUnicodeRange(i, 0, i.Length - 1);
        }
        return TextCodec3.DecodeUnicodeRange(i, 0, i.Length);
    }
    internal static System.String DecodeUnicodeRange(byte[] bytes, int offset, int length) {
        return TextCodec2.DecodeBytes<System.Text.Encoding>(PgpVerifier.ResolveEncoding(910, 987), bytes, offset, length, '\u025C', '\u0236');
    }
    internal static byte[] EncodeWithCharset(System.String s, System.String s1) {
        try {
            // An empty or null charset falls back to EncodeDefault. Other names go through
            // ResolveCharsetName first, and any failure is rethrown as OpmlException.
            if (s1 == null || StringLengthHelper.LengthOf<System.String>(s1, 987, 1016) == 0) {
                return TextCodec3.EncodeDefault(s);
            }
            return AesDecryptStream.EncodeString<System.Text.Encoding, System.String>(EncodingLookup.GetEncoding<System.String>(TextCodec3.ResolveCharsetName(s1), 266, 341), s, '\u0342', 811);
        }
        catch (System.Exception e) {
            throw new OpmlException ( e );
        }
    }
    internal static byte[] EncodeDefault(System.String s) {
        return AesDecryptStream.EncodeString<System.Text.Encoding, System.String>(TextCodec3.GetOsMajor(), s, '\u01B1', 472);
    }
    internal static byte[] EncodeAsciiOrLatin1Bytes(System.String s) {
        if (ConfigEntry2.GetPlatform<System.OperatingSystem>(NotationPacket.GetOsVersion(249, 212), 290, 348) == System.PlatformID.WinCE) {
            return TextCodec3.EncodeWithCharset(s, "US-ASCII");
        }
        return TextCodec3.EncodeWithCharset(s, "ISO-8859-1");
    }
    internal static byte[] EncodeUtf8Bytes(System.String s) {
        return AesDecryptStream.EncodeString<System.Text.Encoding, System.String>(PgpVerifier.ResolveEncoding(171, 254), s, '\u00A5', 204);
    }
    internal static System.String FormatIntHex(int i) {
        // The "X" pattern gives uppercase hex digits with no padding; FormatHexByte pads or cuts
        // the result to two characters.
        return SocketInterruptedException.FormatWithPattern<System.String>(ref i, "X", 43, 2);
    }
    internal static long ParseHexLong(System.String str) {
        return HexParser.Parse<System.String>(str, System.Globalization.NumberStyles.HexNumber, 346, '\u0126');
    }
    internal static long ParseHexLongStrict(System.String str) {
        return ConnectionBase.ParseLong<System.String>(str, System.Globalization.NumberStyles.HexNumber, '\u02B1', '\u02E4');
    }
    internal static char[] ToCharArray(System.String str) {
        // A "\0" is appended before the conversion, so "ab" gives {'a', 'b', '\0'}, one element
        // longer than the string.
        return ReadWriteBuffer.ToCharBuffer<System.String>(AtomFeed.ConcatValues<System.String, System.String>(str, "\0", 292, 285), 140, '\u0094');
    }
    public static short ReadInt16(byte[] buffer, int i) {
        // Reads two bytes most significant first and casts to short, so {0xFF, 0xFE} gives -2.
        return (short) TextCodec3.ReadLittleEndianUnsigned(buffer, i, 2);
    }
    public static short ReadInt16First(byte[] buffer) {
        return TextCodec3.ReadInt16(buffer, 0);
    }
    public static int ReadInt32At(byte[] buffer, int i) {
        return (int) TextCodec3.ReadLittleEndianUnsigned(buffer, i, 4);
    }
    public static int ReadInt32First(byte[] buffer) {
        return TextCodec3.ReadInt32At(buffer, 0);
    }
    public static long ReadInt64At(byte[] buffer, int i) {
        return TextCodec3.ReadLittleEndianUnsigned(buffer, i, 8);
    }
    public static long ReadInt64First(byte[] buffer) {
        return TextCodec3.ReadInt64At(buffer, 0);
    }
    /// <summary>
    /// Despite the name, the first byte is the most significant: {0x01, 0x02} gives 0x0102. Reading
    /// stops at the array end, so asking for 4 bytes from a 2-byte array still gives 0x0102.
    /// </summary>
    public static long ReadLittleEndianUnsigned(byte[] buffer, int pos, int len) {
        var integer = 0L;
        while (len > 0 && pos < buffer.Length) {
            integer = (integer << 8) | (buffer[pos++] & 255);
            len--;
        }
        return integer;
    }
    /// <summary>
    /// Reads the last byte of the range first, so the last byte ends up most significant: {0x01,
    /// 0x02} gives 0x0201. If pos + len runs past the array, the loop never starts and the result
    /// is 0.
    /// </summary>
    public static long ReadBigEndianUnsigned(byte[] buffer, int pos, int len) {
        var integer = 0L;
        while (len > 0 && pos + len <= buffer.Length) {
            integer = (integer << 8) | (buffer[pos + len - 1] & 255);
            len--;
        }
        return integer;
    }
    public static byte[] Int16ToBytes(short integer) {
        // The short is widened to long with its sign, so -1 gives {0xFF, 0xFF}.
        return TextCodec3.LongToBytesSized(integer, 2);
    }
    public static byte[] Int32ToBytes(int integer) {
        return TextCodec3.LongToBytesSized(integer, 4);
    }
    public static byte[] Int64ToBytes(long integer) {
        return TextCodec3.LongToBytesSized(integer, 8);
    }
    /// <summary>
    /// Uses WriteLittleEndian, which stores the most significant byte first: (0x0102, 2) gives
    /// {0x01, 0x02}. This matches ReadLittleEndianUnsigned, so the two round-trip.
    /// </summary>
    public static byte[] LongToBytesSized(long integer, int length) {
        var buffer = new byte[length];
        TextCodec3.WriteLittleEndian(integer, buffer, 0, length);
        return buffer;
    }
    /// <summary>
    /// Uses WriteBigEndian, which stores the least significant byte first: (0x0102, 2) gives {0x02,
    /// 0x01}, the layout ReadBigEndianUnsigned reads back.
    /// </summary>
    public static byte[] LongToBigEndianBytes(long integer, int length) {
        var buffer = new byte[length];
        TextCodec3.WriteBigEndian(integer, buffer, 0, length);
        return buffer;
    }
    public static void WriteInt16(short integer, byte[] buffer, int pos) {
        TextCodec3.WriteLittleEndian(integer, buffer, pos, 2);
    }
    public static void WriteInt32(int integer, byte[] buffer, int pos) {
        TextCodec3.WriteLittleEndian(integer, buffer, pos, 4);
    }
    public static void WriteInt64(long integer, byte[] buffer, int pos) {
        TextCodec3.WriteLittleEndian(integer, buffer, pos, 8);
    }
    /// <summary>
    /// Fills from the end of the range backward, writing the low byte last in the array. Bytes that
    /// do not fit in len are dropped.
    /// </summary>
    public static void WriteLittleEndian(long integer, byte[] buffer, int pos, int len) {
        for (var i = pos + len - 1; i >= pos; i--) {
            buffer[i] = (byte) (integer & 255L);
            integer >>= 8;
        }
    }
    /// <summary>
    /// Fills from pos forward, writing the low byte first. Bytes that do not fit in len are
    /// dropped.
    /// </summary>
    public static void WriteBigEndian(long integer, byte[] buffer, int pos, int len) {
        var end = pos + len;
        for (var i = pos; i < end; i++) {
            buffer[i] = (byte) (integer & 255L);
            integer >>= 8;
        }
    }
    public static System.String JoinWithSeparator(System.String[] s, System.String s1) {
        var strBuff = new TextBuilder();
        for (var i = 0; i < s.Length; i++) {
            // The separator is attached after every element but the last, so {"a","b"} with ","
            // gives "a,b". s must not be null.
            strBuff.Append(AtomFeed.ConcatValues<System.String, System.String>(s[i], i < s.Length - 1 ? s1 : "", 870, 863));
        }
        return strBuff.ToText();
    }
    public static bool IsNullOrShort(System.String s) {
        // True for null or an empty string.
        return s == null || !(StringLengthHelper.LengthOf<System.String>(s, 52, 23) > 0);
    }
    public static System.String GenerateGuidText() {
        return Sha512_256Hash.NewGuid('\u0115', 339).ToString();
    }
    public static System.String GuidFromBytes(byte[] b) {
        if (b != null && b.Length > 0) {
            // System.Guid requires exactly 16 bytes, so any other non-empty length throws
            // ArgumentException.
            return new System.Guid(b).ToString();
        }
        return "";
    }
    public static byte[] GuidToBytes(System.String str) {
        if (TextCodec3.IsNullOrShort(str)) {
            return ProtocolConstants.EmptyBytes;
        }
        // System.Guid throws FormatException for text it cannot parse; only null or empty input is
        // turned into an empty array.
        var guid = new System.Guid(str);
        return ElGamalCipher.GuidToBytes(ref guid, 745, '\u02D9');
    }
    public static byte[] ConcatBytes(byte[] a, byte[] b) {
        // The result holds all of a followed by all of b; both arrays must be non-null.
        var bytes = new byte[a.Length + b.Length];
        HashtableUtil.CopyArray(a, 0, bytes, 0, a.Length);
        HashtableUtil.CopyArray(b, 0, bytes, a.Length, b.Length);
        return bytes;
    }
    public static System.String WrapWithDelimiters(System.String s2, System.String s, System.String s1, System.String s3) {
        // The inner MessageBuilder.Format call takes s1, s, s1, and the outer call takes s2, that
        // result and s3. The parameter order puts s2 first, so callers pass the opening part
        // before the text.
        return MessageBuilder.Format<System.String, System.String, System.String>(s2, MessageBuilder.Format<System.String, System.String, System.String>(s1, s, s1, 739, '\u0282'), s3, 973, '\u03AF');
    }
}
}
