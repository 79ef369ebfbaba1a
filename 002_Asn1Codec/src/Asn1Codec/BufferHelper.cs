using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec
{
    /// <summary>
    /// Text and byte helpers of the runtime: conversions (UTF-8 unless a charset is named),
    /// slices, splits, big-endian numbers, PEM, and the encodings chosen by number
    /// (1 Base64, 3 URL, 6 MD5, 7 SHA-1, 8 hex, 14 Base64url).
    /// </summary>
    internal partial class BufferHelper
    {
        // Text to bytes and back.
        internal static byte[] Ux(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] UL(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] ToBytes(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] StringToBytes(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] FromString(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] GetBytes(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] ToUtf8Bytes(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] GetUtf8Bytes(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] w(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] ToAsciiBytes(string text) { return Encoding.ASCII.GetBytes(text); }
        internal static byte[] UD(string text) { return Encoding.ASCII.GetBytes(text); }
        /// <summary>With no charset ("", a session's default) the default encoding is used, as PemEncodingHelper.EncodeDefault does.</summary>
        internal static byte[] hs(string text, string charset) { return (string.IsNullOrEmpty(charset) ? PemEncodingHelper.GetDefaultEncoding() : Encoding.GetEncoding(charset)).GetBytes(text); }
        internal static byte[] EncodeString(string text, string charset) { return hs(text, charset); }

        internal static string Us(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string Uk(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string UI(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string BytesToString(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string DecodeText(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string GetText(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string ToText(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string GetString(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string GetString(byte[] data, int start, int length) { return Encoding.UTF8.GetString(data, start, length); }
        internal static string DecodeDefault(byte[] data) { return Encoding.UTF8.GetString(data); }
        internal static string AsciiToString(byte[] data) { return Encoding.ASCII.GetString(data); }
        internal static string ToAsciiString(byte[] data) { return Encoding.ASCII.GetString(data); }
        internal static string hT(byte[] data, string charset) { return (string.IsNullOrEmpty(charset) ? PemEncodingHelper.GetDefaultEncoding() : Encoding.GetEncoding(charset)).GetString(data); }
        internal static string DecodeText(byte[] data, string charset) { return hT(data, charset); }
        internal static string DecodeString(byte[] data, string charset) { return hT(data, charset); }
        internal static string Decode(byte[] data, string charset) { return hT(data, charset); }
        internal static string DecodeRange(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }
        internal static string DecodeRange(byte[] data, int offset, int count, string charset) { return Encoding.GetEncoding(charset).GetString(data, offset, count); }
        internal static string GetTextRange(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }
        internal static string GF(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }
        internal static string GG(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }
        internal static string z(byte[] data, int offset, int count) { return Encoding.UTF8.GetString(data, offset, count); }

        /// <summary>The default charset.</summary>
        internal static Encoding M() { return Encoding.Default; }

        // Strings.
        internal static bool IsNullOrEmpty(string text) { return string.IsNullOrEmpty(text); }
        internal static bool EqualsOrdinal(string first, string second) { return string.Equals(first, second, StringComparison.Ordinal); }
        /// <summary>The characters [start, end).</summary>
        internal static string o(string text, int start, int end) { return text.Substring(start, end - start); }
        internal static string SubstringRange(string text, int start, int end) { return text.Substring(start, end - start); }
        internal static string SubstringBetween(string text, int start, int end) { return text.Substring(start, end - start); }
        internal static string Substring(string text, int start, int end) { return text.Substring(start, end - start); }
        internal static string GetString(string text, int start, int length) { return text.Substring(start, length); }
        internal static string Substring2(string text, int start) { return text.Substring(start); }

        internal static string[] hh(string text, string separator) { return text.Split(new string[] { separator }, StringSplitOptions.None); }
        /// <summary>Splits text at separator, trimming each part when trim is set.</summary>
        internal static string[] Y(string text, string separator, bool trim) { return a(text, separator, trim, false); }
        internal static string[] Split(string text, string separator, bool trim) { return a(text, separator, trim, false); }
        internal static string[] Split(string text, string separator, bool trim, bool dropEmpty) { return a(text, separator, trim, dropEmpty); }
        /// <summary>Splits text at separator, trimming each part when trim is set and leaving out empty parts when dropEmpty is set.</summary>
        internal static string[] a(string text, string separator, bool trim, bool dropEmpty)
        {
            string[] parts = text.Split(new string[] { separator }, dropEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
            if (trim)
            {
                for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
                if (dropEmpty) parts = Array.FindAll(parts, p => p.Length > 0);
            }
            return parts;
        }
        internal static string hP(string[] parts, string separator) { return string.Join(separator, parts); }

        internal static int F(string text) { return int.Parse(text, CultureInfo.InvariantCulture); }
        internal static int ParseInt(string text) { return int.Parse(text, CultureInfo.InvariantCulture); }
        internal static long UR(string text) { return long.Parse(text, CultureInfo.InvariantCulture); }
        internal static int UJ(string hex) { return Convert.ToInt32(hex, 16); }
        internal static long UF(string hex) { return Convert.ToInt64(hex, 16); }
        internal static string Uq(long value) { return value.ToString("x"); }
        internal static string ToHexString(long value, int digits, bool upper) { return value.ToString((upper ? "X" : "x") + digits); }
        internal static string ToHexString(byte[] data) { return BitConverter.ToString(data).Replace("-", "").ToLowerInvariant(); }
        internal static string NewIdentifier() { return Guid.NewGuid().ToString(); }

        // Byte arrays.
        internal static byte[] e(byte[] data) { return data == null ? null : (byte[])data.Clone(); }
        internal static byte[] Clone(byte[] data) { return e(data); }
        internal static byte[] CloneBytes(byte[] data) { return e(data); }
        internal static byte[] CopyOf(byte[] data) { return e(data); }
        /// <summary>The count bytes from offset.</summary>
        internal static byte[] F(byte[] data, int offset, int count)
        {
            byte[] result = new byte[count];
            Buffer.BlockCopy(data, offset, result, 0, count);
            return result;
        }
        internal static byte[] CopyRange(byte[] data, int offset, int count) { return F(data, offset, count); }
        internal static byte[] Slice(byte[] data, int offset, int count) { return F(data, offset, count); }
        internal static byte[] SubArray(byte[] data, int offset, int count) { return F(data, offset, count); }
        internal static byte[] hO(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, result, 0, first.Length);
            Buffer.BlockCopy(second, 0, result, first.Length, second.Length);
            return result;
        }
        internal static bool c(byte[] first, byte[] second)
        {
            if (first == null || second == null) return first == second;
            if (first.Length != second.Length) return false;
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i]) return false;
            }
            return true;
        }
        internal static bool BytesEqual(byte[] first, byte[] second) { return c(first, second); }
        /// <summary>True when the bytes are not all printable ASCII text.</summary>
        internal static bool Ue(byte[] data)
        {
            foreach (byte b in data)
            {
                if ((b < 0x20 && b != '\r' && b != '\n' && b != '\t') || b > 0x7e) return true;
            }
            return false;
        }
        internal static bool IsBinary(byte[] data) { return Ue(data); }
        /// <summary>True when the bytes are hexadecimal digits of even count.</summary>
        internal static bool UO(byte[] data)
        {
            if (data.Length == 0 || data.Length % 2 != 0) return false;
            foreach (byte b in data)
            {
                if (!Uri.IsHexDigit((char)b)) return false;
            }
            return true;
        }

        // Big-endian numbers.
        internal static long Gs(byte[] data, int offset, int count)
        {
            long value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }
        /// <summary>The count bytes at offset as a little-endian number (the byte order of NTLM messages and of pcap files whose magic reads d4 c3 b2 a1).</summary>
        internal static long GB(byte[] data, int offset, int count)
        {
            long value = 0;
            for (int i = count - 1; i >= 0; i--) value = (value << 8) | data[offset + i];
            return value;
        }
        internal static long h(byte[] data, int offset, int count) { return Gs(data, offset, count); }
        internal static int P(byte[] data, int offset, int count) { return (int)Gs(data, offset, count); }
        /// <summary>The low count bytes of value, big-endian.</summary>
        internal static byte[] hE(long value, int count)
        {
            byte[] result = new byte[count];
            for (int i = count - 1; i >= 0; i--)
            {
                result[i] = (byte)value;
                value >>= 8;
            }
            return result;
        }
        internal static byte[] hY(long value, int count) { return hE(value, count); }
        internal static byte[] UM(int value) { return hE(value, 4); }
        internal static byte[] tt(int value) { return hE(value, 4); }
        internal static long ReadUInt32(byte[] data, int offset, int count)
        {
            long value = 0;
            for (int i = count - 1; i >= 0; i--) value = (value << 8) | data[offset + i];
            return value;
        }
        internal static void WriteUInt32(long value, byte[] data, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                data[offset + i] = (byte)value;
                value >>= 8;
            }
        }
        internal static string FormatGuid(byte[] data) { return new Guid(data).ToString(); }
        internal static byte[] ParseGuid(string text) { return new Guid(text).ToByteArray(); }

        // Base64.
        internal static byte[] x(byte[] data) { return Encoding.ASCII.GetBytes(Convert.ToBase64String(data)); }
        internal static byte[] Encode(byte[] data) { return x(data); }
        internal static string J(byte[] data) { return Convert.ToBase64String(data); }
        /// <summary>Base64 of the data, in lines of 76 characters when lines is set.</summary>
        internal static byte[] h(byte[] data, bool lines)
        {
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, lines ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
        }
        internal static byte[] Base64Encode(byte[] data, bool lines) { return h(data, lines); }
        internal static byte[] EncodeBase64(byte[] data, bool lines) { return h(data, lines); }
        internal static byte[] i(byte[] data, int offset, int count, bool lines)
        {
            return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, offset, count, lines ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
        }
        internal static byte[] Y(byte[] base64) { return Convert.FromBase64String(Encoding.ASCII.GetString(base64)); }
        internal static byte[] Base64Decode(byte[] base64) { return Y(base64); }
        internal static byte[] N(string base64) { return Convert.FromBase64String(base64); }
        internal static byte[] FromBase64(string base64) { return Convert.FromBase64String(base64); }
        internal static byte[] DecodeBase64(string base64) { return Convert.FromBase64String(base64); }

        // PEM.
        internal static byte[] PemEncode(byte[] data, string label)
        {
            return Encoding.ASCII.GetBytes("-----BEGIN " + label + "-----\r\n"
                + Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks)
                + "\r\n-----END " + label + "-----\r\n");
        }
        internal static byte[] ToPem(byte[] data, string label) { return PemEncode(data, label); }
        /// <summary>The bytes of a PEM block with the label; data that is no such block is returned as it is.</summary>
        internal static byte[] Y(byte[] data, string label)
        {
            string text = Encoding.ASCII.GetString(data);
            string begin = "-----BEGIN " + label + "-----";
            string end = "-----END " + label + "-----";
            int start = text.IndexOf(begin, StringComparison.Ordinal);
            if (start < 0) return data;
            start += begin.Length;
            int stop = text.IndexOf(end, start, StringComparison.Ordinal);
            if (stop < 0) return data;
            return Convert.FromBase64String(text.Substring(start, stop - start).Trim());
        }
        internal static byte[] P(byte[] data, string label) { return Y(data, label); }
        internal static byte[] P(string text, string label) { return Y(Encoding.ASCII.GetBytes(text), label); }

        // Encodings chosen by number.
        internal static byte[] x(int encoding, byte[] data)
        {
            switch (encoding)
            {
                case 1: return Encoding.ASCII.GetBytes(Convert.ToBase64String(data));
                case 3: return Encoding.ASCII.GetBytes(Uri.EscapeDataString(Encoding.UTF8.GetString(data)));
                case 6: using (MD5 md5 = MD5.Create()) return md5.ComputeHash(data);
                case 7: using (SHA1 sha1 = SHA1.Create()) return sha1.ComputeHash(data);
                case 8: return Encoding.ASCII.GetBytes(BitConverter.ToString(data).Replace("-", "").ToLowerInvariant());
                case 14: return Encoding.ASCII.GetBytes(Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_'));
                default: throw new ArgumentException("Unknown encoding " + encoding + ".");
            }
        }
        internal static byte[] g(int encoding, byte[] data)
        {
            string text = Encoding.ASCII.GetString(data).Trim();
            switch (encoding)
            {
                case 1: return Convert.FromBase64String(text);
                case 3: return Encoding.UTF8.GetBytes(Uri.UnescapeDataString(text.Replace('+', ' ')));
                case 8:
                    byte[] result = new byte[text.Length / 2];
                    for (int k = 0; k < result.Length; k++) result[k] = Convert.ToByte(text.Substring(2 * k, 2), 16);
                    return result;
                case 14:
                    text = text.Replace('-', '+').Replace('_', '/');
                    return Convert.FromBase64String(text.PadRight(text.Length + (4 - text.Length % 4) % 4, '='));
                default: throw new ArgumentException("Unknown encoding " + encoding + ".");
            }
        }
        internal static byte[] Decode(int encoding, byte[] data) { return g(encoding, data); }
        internal static byte[] DecodeBytes(int encoding, byte[] data) { return g(encoding, data); }
        internal static byte[] DecodeHex(int encoding, byte[] data) { return g(encoding, data); }
        internal static byte[] th(string hex) { return g(8, Encoding.ASCII.GetBytes(hex)); }
        internal static byte[] ParseBytes(string hex) { return th(hex); }
        internal static byte[] Encode(int encoding, byte[] data, int offset, int count, bool unused) { return x(encoding, F(data, offset, count)); }
        /// <summary>The encoded text; hash bytes come back one character a byte.</summary>
        internal static string r(int encoding, string text) { return Latin1.GetString(x(encoding, Encoding.UTF8.GetBytes(text))); }
        /// <summary>Like r, but text of one-byte characters (such as a hash from r) is taken a byte a character.</summary>
        internal static string B(int encoding, string text)
        {
            bool oneByte = true;
            foreach (char ch in text) if (ch > 0xFF) { oneByte = false; break; }
            return Latin1.GetString(x(encoding, oneByte ? Latin1.GetBytes(text) : Encoding.UTF8.GetBytes(text)));
        }
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        internal static string EncodeBase64(int encoding, string text) { return r(encoding, text); }
        internal static string i(int encoding, string text) { return Encoding.UTF8.GetString(g(encoding, Encoding.ASCII.GetBytes(text))); }
        internal static string d(int encoding, string text) { return i(encoding, text); }

        /// <summary>Stores the low count bytes of value into buffer at offset, big-endian (what Gs reads back).</summary>
        internal static void F(long value, byte[] buffer, int offset, int count)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                buffer[offset + i] = (byte)value;
                value >>= 8;
            }
        }
        /// <summary>Stores the low count bytes of value little-endian (what GB reads back).</summary>
        internal static void d(long value, byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++, value >>= 8) buffer[offset + i] = (byte)value;
        }

        /// <summary>The count bytes at offset read as a big-endian unsigned number.</summary>
        internal static int a(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }
        /// <summary>The bytes in the given encoding (8 = hex), as Encode gives them.</summary>
        internal static byte[] r(int encoding, byte[] data, bool unused) { return x(encoding, data); }

        /// <summary>The text, or "" for null.</summary>
        internal static string U(string text)
        {
            return text == null ? "" : text;
        }

        /// <summary>The value in hexadecimal, two digits for each of the bytes given (a hex dump's offset and byte columns).</summary>
        internal static string U(long value, int bytes, bool upper)
        {
            return ToHexString(value, bytes * 2, upper);
        }

        /// <summary>The low count bytes of value, big-endian.</summary>
        internal static byte[] F(int value, int count) { return hE(value, count); }
        internal static string r(byte[] data, int offset, int count, string charset) { return Encoding.GetEncoding(charset).GetString(data, offset, count); }

        /// <summary>The character at the index of the text being built.</summary>
        internal static char hk(TextBuilder2 text, int index)
        {
            return text[index];
        }
    }
}
