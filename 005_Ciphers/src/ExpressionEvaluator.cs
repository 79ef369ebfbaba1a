using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Ciphers
{
	/// <summary>
	/// Text, number, path and exception helpers the script engine and writers call.
	/// </summary>
	internal static class ExpressionEvaluator
	{
		// true when text is null or empty
		internal static bool ld(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		internal static bool IsNullOrEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		internal static bool IsEmpty(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		internal static bool EqualsIgnoreCase(string first, string second)
		{
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		// compares ignoring case
		internal static bool ol(string first, string second)
		{
			return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
		}

		internal static bool FileExists(string path)
		{
			return File.Exists(path);
		}

		// "true" or "false" in any case; anything else gives the default
		internal static bool ob(object value, bool defaultValue)
		{
			bool result;
			return value != null && bool.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture).Trim(), out result) ? result : defaultValue;
		}

		internal static bool ToBoolean(object value, bool defaultValue)
		{
			return ob(value, defaultValue);
		}

		internal static string Replace(string text, string oldValue, string newValue)
		{
			return text.Replace(oldValue, newValue);
		}

		// the integer value of text, or the default when it is not one
		internal static int ToInt32(string text, int defaultValue)
		{
			int result;
			return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		internal static int od(string text, int defaultValue)
		{
			return ToInt32(text, defaultValue);
		}

		// the number value of text, or the default when it is not one
		internal static double oq(string text, double defaultValue)
		{
			double result;
			return text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		internal static bool IsNumeric(string text)
		{
			double result;
			return text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		}

		// decodes count bytes from offset in the named encoding
		internal static string Q(byte[] data, int offset, int count, string encoding)
		{
			return Encoding.GetEncoding(encoding).GetString(data, offset, count);
		}

		internal static string GetMessage(Exception exception)
		{
			return exception.Message;
		}

		internal static string FormatError(Exception exception)
		{
			return exception.Message;
		}

		internal static string GetErrorMessage(Exception exception)
		{
			return exception.Message;
		}

		internal static string CombinePath(string first, string second)
		{
			return Path.Combine(first, second);
		}

		internal static string ToLowerText(string text)
		{
			return text.ToLower();
		}

		// text split at the separator, empty parts dropped when asked
		internal static string[] Split(string text, bool removeEmpty, string separator)
		{
			return text.Split(new string[] { separator }, removeEmpty ? StringSplitOptions.RemoveEmptyEntries : StringSplitOptions.None);
		}

		internal static string Join(string separator, string[] parts)
		{
			return string.Join(separator, parts);
		}

		internal static string Format(string format, object[] args)
		{
			return string.Format(format, args);
		}

		internal static bool IsAbsolutePath(string path)
		{
			return Path.IsPathRooted(path);
		}

		internal static void DeleteFile(string path)
		{
			File.Delete(path);
		}

		// the UTF-8 bytes of text (the log file writer counts what it writes in UTF-8)
		internal static byte[] ToBytes(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		// the UTF-8 bytes of text, as ByteBuffer2 takes a string
		internal static byte[] xh(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}

		// the bytes of text in the named encoding
		internal static byte[] JJ(string text, string encoding)
		{
			return Encoding.GetEncoding(encoding).GetBytes(text);
		}

		internal static bool ParseBoolean(string text, bool defaultValue)
		{
			return ob(text, defaultValue);
		}

		// a value as text; null stays null
		internal static string ToText(object value)
		{
			return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		// the text as a JSON string literal: quoted, with quotes, backslashes and control characters escaped
		internal static string lt(string text)
		{
			StringBuilder builder = new StringBuilder(text.Length + 2);
			builder.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"': builder.Append("\\\""); break;
					case '\\': builder.Append("\\\\"); break;
					case '\b': builder.Append("\\b"); break;
					case '\f': builder.Append("\\f"); break;
					case '\n': builder.Append("\\n"); break;
					case '\r': builder.Append("\\r"); break;
					case '\t': builder.Append("\\t"); break;
					default:
						if (c < ' ')
							builder.Append("\\u").Append(((int)c).ToString("x4"));
						else
							builder.Append(c);
						break;
				}
			}
			builder.Append('"');
			return builder.ToString();
		}
	}
}
