using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// Byte, text and encoding helpers shared by the TLS, HTTP, certificate and MySQL code.
    /// Encoder modes (the first int argument of X, D, y, I, h, EncodeHex, Decode, B):
    /// 1 = base64, 6 = MD5 digest, 8 = hex.
    /// </summary>
    internal static class ByteUtils
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        // ---- strings ----

        public static bool S(string first, string second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        public static bool EqualsIgnoreCase(string first, string second)
        {
            return S(first, second);
        }

        public static bool SameText(string first, string second)
        {
            return S(first, second);
        }

        public static bool Matches(string first, string second)
        {
            return first != null && second != null && first.Equals(second);
        }

        public static bool wk(string value)
        {
            return value == null || value.Length == 0;
        }

        public static bool IsNullOrEmpty(string value)
        {
            return wk(value);
        }

        public static string C(string value)
        {
            return value == null ? "" : value;
        }

        public static string Normalize(string value)
        {
            return value == null ? "" : value.Trim();
        }

        /// <summary>The text from start up to (not including) end.</summary>
        public static string B(string text, int start, int end)
        {
            return text.Substring(start, end - start);
        }

        public static string Substring(string text, int start, int end)
        {
            return B(text, start, end);
        }

        public static string V(string text, int start)
        {
            return text.Substring(start);
        }

        public static string SubstringFrom(string text, int start)
        {
            return V(text, start);
        }

        public static string[] n(string text, string separators)
        {
            return I(text, separators, false, true);
        }

        public static string[] y(string text, string separators, bool trim)
        {
            return I(text, separators, trim, false);
        }

        public static string[] Split(string text, string separators)
        {
            return I(text, separators, false, true);
        }

        public static string[] Split(string text, string separators, bool trim, bool keepEmpty)
        {
            return I(text, separators, trim, keepEmpty);
        }

        public static string[] SplitTokens(string text, string separators, bool trim)
        {
            return I(text, separators, trim, false);
        }

        /// <summary>Splits at any of the separator characters, trimming the parts and dropping empty ones as asked.</summary>
        public static string[] I(string text, string separators, bool trim, bool keepEmpty)
        {
            List<string> parts = new List<string>();
            if (text == null)
                return parts.ToArray();
            foreach (string part in text.Split(separators.ToCharArray()))
            {
                string value = trim ? part.Trim() : part;
                if (keepEmpty || value.Length > 0)
                    parts.Add(value);
            }
            return parts.ToArray();
        }

        public static int ParseInt(string text)
        {
            return int.Parse(text.Trim());
        }

        public static long wn(string hex)
        {
            return Convert.ToInt64(hex.Trim(), 16);
        }

        public static long wo(string hex)
        {
            return wn(hex);
        }

        /// <summary>A new unique identifier.</summary>
        public static string l()
        {
            return Guid.NewGuid().ToString();
        }

        // ---- numbers as hex text ----

        public static string wt(int value)
        {
            return value.ToString("x");
        }

        public static string ToHex(int value)
        {
            return (value & 0xff).ToString("x2");
        }

        public static string k(long value, int digits)
        {
            return value.ToString("x" + digits);
        }

        public static string a(long value, int digits, bool upper)
        {
            return value.ToString((upper ? "X" : "x") + digits);
        }

        public static string ToHex(byte[] data, int offset, int count)
        {
            StringBuilder text = new StringBuilder(count * 2);
            for (int i = offset; i < offset + count; i++)
                text.Append(data[i].ToString("x2"));
            return text.ToString();
        }

        // ---- text to bytes and back ----

        public static byte[] wy(string text)
        {
            return Latin1.GetBytes(text);
        }

        public static byte[] AsciiToBytes(string text)
        {
            return Latin1.GetBytes(text);
        }

        public static byte[] EncodeString(string text)
        {
            return Latin1.GetBytes(text);
        }

        public static byte[] ToBytes(string text)
        {
            return Latin1.GetBytes(text);
        }

        public static byte[] wU(string text)
        {
            return Utf8.GetBytes(text);
        }

        public static byte[] wD(string text)
        {
            return Utf8.GetBytes(text);
        }

        public static byte[] GetUtf8Bytes(string text)
        {
            return Utf8.GetBytes(text);
        }

        public static byte[] GetTextBytes(string text)
        {
            return Utf8.GetBytes(text);
        }

        public static byte[] GetBytes(string text)
        {
            return Utf8.GetBytes(text);
        }

        public static byte[] GetBytes(string text, string encodingName)
        {
            return Encoding.GetEncoding(encodingName).GetBytes(text);
        }

        public static byte[] EncodeText(string text, string encodingName)
        {
            return GetBytes(text, encodingName);
        }

        public static byte[] FM(string text, Encoding encoding)
        {
            return encoding.GetBytes(text);
        }

        public static Encoding W()
        {
            return Encoding.Default;
        }

        public static Encoding GetDefaultEncoding()
        {
            return Utf8;
        }

        public static string R(byte[] data)
        {
            return Latin1.GetString(data);
        }

        public static string W(byte[] data, int offset, int count)
        {
            return Latin1.GetString(data, offset, count);
        }

        public static string m(byte[] data, int offset, int count)
        {
            return Latin1.GetString(data, offset, count);
        }

        public static string ToTextRange(byte[] data, int offset, int count)
        {
            return Latin1.GetString(data, offset, count);
        }

        public static string GetAsciiText(byte[] data)
        {
            return Latin1.GetString(data);
        }

        public static string BytesToAscii(byte[] data)
        {
            return Latin1.GetString(data);
        }

        public static string DescribeBytes(byte[] data)
        {
            return Latin1.GetString(data).Trim();
        }

        public static string wC(byte[] data)
        {
            return Utf8.GetString(data);
        }

        public static string ww(byte[] data)
        {
            return Utf8.GetString(data);
        }

        public static string ToText(byte[] data)
        {
            return Utf8.GetString(data);
        }

        public static string GetText(byte[] data)
        {
            return Utf8.GetString(data);
        }

        public static string DecodeString(byte[] data)
        {
            return Utf8.GetString(data);
        }

        public static string GetString(byte[] data)
        {
            return Utf8.GetString(data);
        }

        public static string GetString(byte[] data, int offset, int count)
        {
            return Utf8.GetString(data, offset, count);
        }

        public static string GetString(byte[] data, int offset, int count, string encodingName)
        {
            return Encoding.GetEncoding(encodingName).GetString(data, offset, count);
        }

        public static string Decode(byte[] data, string encodingName)
        {
            return wk(encodingName) ? Utf8.GetString(data) : Encoding.GetEncoding(encodingName).GetString(data);
        }

        public static string DecodeText(byte[] data, string encodingName)
        {
            return Decode(data, encodingName);
        }

        public static string z(byte[] data, string encodingName)
        {
            return Decode(data, encodingName);
        }

        /// <summary>True when the data holds bytes that text does not (controls other than tab, CR, LF).</summary>
        public static bool IsBinary(byte[] data)
        {
            foreach (byte b in data)
            {
                if (b < 0x20 && b != 9 && b != 10 && b != 13)
                    return true;
            }
            return false;
        }

        // ---- byte arrays ----

        public static byte[] q(byte[] data, int offset, int count)
        {
            byte[] result = new byte[count];
            Array.Copy(data, offset, result, 0, count);
            return result;
        }

        public static byte[] Copy(byte[] data, int offset, int count)
        {
            return q(data, offset, count);
        }

        public static byte[] CopyRange(byte[] data, int offset, int count)
        {
            return q(data, offset, count);
        }

        public static byte[] D(byte[] data)
        {
            return data == null ? null : (byte[])data.Clone();
        }

        public static byte[] CloneBytes(byte[] data)
        {
            return D(data);
        }

        public static byte[] FB(byte[] first, byte[] second)
        {
            byte[] result = new byte[first.Length + second.Length];
            Array.Copy(first, 0, result, 0, first.Length);
            Array.Copy(second, 0, result, first.Length, second.Length);
            return result;
        }

        public static byte[] PrependZeros(int count, byte[] data)
        {
            return FB(new byte[count], data);
        }

        public static bool HasLeadingZero(byte[] data)
        {
            return data.Length > 0 && data[0] == 0;
        }

        public static bool t(byte[] first, byte[] second)
        {
            if (first == null || second == null)
                return first == second;
            if (first.Length != second.Length)
                return false;
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                    return false;
            }
            return true;
        }

        public static bool AreEqual(byte[] first, byte[] second)
        {
            return t(first, second);
        }

        public static bool BytesEqual(byte[] first, byte[] second)
        {
            return t(first, second);
        }

        public static bool MatchesCertificate(byte[] expected, byte[] encoded)
        {
            return t(expected, encoded);
        }

        /// <summary>The length as the one octet that precedes an Ed25519 context.</summary>
        public static byte[] EncodeLength(int length)
        {
            return new byte[] { (byte)length };
        }

        /// <summary>The value as size big-endian bytes.</summary>
        public static byte[] D(int value, int size)
        {
            byte[] result = new byte[size];
            WriteBigEndian(value, result, 0, size);
            return result;
        }

        public static byte[] Int32ToBytes(int value)
        {
            return D(value, 4);
        }

        public static byte[] Int32ToBytes(int value, int size)
        {
            return D(value, size);
        }

        public static void WriteBigEndian(long value, byte[] buffer, int offset, int count)
        {
            for (int i = count - 1; i >= 0; i--)
            {
                buffer[offset + i] = (byte)value;
                value >>= 8;
            }
        }

        public static void WriteLittleEndian(long value, byte[] buffer, int offset, int count)
        {
            for (int i = 0; i < count; i++)
            {
                buffer[offset + i] = (byte)value;
                value >>= 8;
            }
        }

        public static long ReadBigEndian(byte[] data, int offset, int count)
        {
            long value = 0;
            for (int i = 0; i < count; i++)
                value = value << 8 | data[offset + i];
            return value;
        }

        public static long ReadLittleEndian(byte[] data, int offset, int count)
        {
            long value = 0;
            for (int i = count - 1; i >= 0; i--)
                value = value << 8 | data[offset + i];
            return value;
        }

        // ---- encoder modes ----

        /// <summary>Encodes the bytes in the given mode; lineBreak breaks base64 output into 76-character lines.</summary>
        public static byte[] y(int mode, byte[] data, int offset, int count, bool lineBreak)
        {
            switch (mode)
            {
                case 1:
                    return Latin1.GetBytes(Convert.ToBase64String(data, offset, count,
                        lineBreak ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None));
                case 6:
                    using (MD5 md5 = MD5.Create())
                        return md5.ComputeHash(data, offset, count);
                case 8:
                    return Latin1.GetBytes(ToHex(data, offset, count));
                default:
                    throw new ArgumentException("Unknown encoding mode " + mode + ".");
            }
        }

        public static byte[] D(int mode, byte[] data, bool lineBreak)
        {
            return y(mode, data, 0, data.Length, lineBreak);
        }

        public static byte[] X(int mode, byte[] data)
        {
            return y(mode, data, 0, data.Length, false);
        }

        public static byte[] h(byte[] data, bool lineBreak)
        {
            return y(8, data, 0, data.Length, lineBreak);
        }

        public static byte[] EncodeHex(int mode, byte[] data, int offset, int count)
        {
            return y(mode, data, offset, count, false);
        }

        public static byte[] EncodeBase64(byte[] data)
        {
            return y(1, data, 0, data.Length, false);
        }

        public static byte[] EncodeBase64(byte[] data, bool lineBreak)
        {
            return y(1, data, 0, data.Length, lineBreak);
        }

        /// <summary>The bytes as base64 text.</summary>
        public static string X(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        public static string B(int mode, string text)
        {
            return R(X(mode, Utf8.GetBytes(text)));
        }

        /// <summary>Decodes bytes written in the given mode (base64 or hex).</summary>
        public static byte[] I(int mode, byte[] data)
        {
            string text = Latin1.GetString(data);
            switch (mode)
            {
                case 1:
                    return Convert.FromBase64String(text.Trim());
                case 8:
                    text = text.Trim();
                    byte[] result = new byte[text.Length / 2];
                    for (int i = 0; i < result.Length; i++)
                        result[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
                    return result;
                default:
                    throw new ArgumentException("Unknown decoding mode " + mode + ".");
            }
        }

        public static byte[] Decode(int mode, byte[] data)
        {
            return I(mode, data);
        }

        public static byte[] DecodeBase64(byte[] data)
        {
            return I(1, data);
        }

        public static byte[] n(string base64)
        {
            return Convert.FromBase64String(base64.Trim());
        }

        // ---- PEM ----

        /// <summary>The DER bytes wrapped as a PEM block with the label.</summary>
        public static byte[] W(byte[] der, string label)
        {
            StringBuilder text = new StringBuilder();
            text.Append("-----BEGIN ").Append(label).Append("-----\r\n");
            string body = Convert.ToBase64String(der);
            for (int i = 0; i < body.Length; i += 64)
                text.Append(body, i, Math.Min(64, body.Length - i)).Append("\r\n");
            text.Append("-----END ").Append(label).Append("-----\r\n");
            return Latin1.GetBytes(text.ToString());
        }

        public static byte[] ToPem(byte[] der, string label)
        {
            return W(der, label);
        }
    }
}
