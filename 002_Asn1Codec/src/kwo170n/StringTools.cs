using System;
using System.IO;

namespace kwo170n
{
	/// <summary>
	/// String helpers: empty tests, comparisons, paths, joins and lenient number and flag parsing.
	/// </summary>
	internal static partial class StringTools
	{
		/// <summary>
		/// The line separator put between joined messages.
		/// </summary>
		public static string MessageSeparator = Environment.NewLine;

		/// <summary>
		/// The short name of the object's class, as used for error codes.
		/// </summary>
		public static string FA(object o)
		{
			return o.GetType().Name;
		}

		public static bool jd(string text)
		{
			return string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// The text as a quoted JSON string, escaped as the JSON writers escape it ("</" keeps its
		/// slash escaped); null or empty text gives "".
		/// </summary>
		public static string jn(string text)
		{
			if (text == null || text.Length == 0)
			{
				return "\"\"";
			}
			System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length + 4);
			char current = '\0';
			builder.Append('"');
			for (int index = 0; index < text.Length; index++)
			{
				char previous = current;
				current = text[index];
				switch (current)
				{
					case '"':
					case '\\':
						builder.Append('\\').Append(current);
						break;
					case '/':
						if (previous == '<')
						{
							builder.Append('\\');
						}
						builder.Append(current);
						break;
					case '\b':
						builder.Append("\\b");
						break;
					case '\t':
						builder.Append("\\t");
						break;
					case '\n':
						builder.Append("\\n");
						break;
					case '\f':
						builder.Append("\\f");
						break;
					case '\r':
						builder.Append("\\r");
						break;
					default:
						if (current < ' ' || (current >= 128 && current < 160) || (current >= 8192 && current < 8448))
						{
							builder.Append("\\u").Append(((int)current).ToString("x4"));
						}
						else
						{
							builder.Append(current);
						}
						break;
				}
			}
			builder.Append('"');
			return builder.ToString();
		}

		/// <summary>
		/// Whether the text reads as a number, as an index in a path does.
		/// </summary>
		public static bool Kg(string text)
		{
			double value;
			return double.TryParse(text, out value);
		}

		public static bool Fb(string left, string right)
		{
			return string.Equals(left, right);
		}

		public static bool Fg(string left, string right)
		{
			return string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
		}

		public static string T(string directory, string name)
		{
			return Path.Combine(directory, name);
		}

		public static bool Kj(string path)
		{
			return File.Exists(path);
		}

		public static string KZ(int value)
		{
			return value.ToString();
		}

		public static int Kn(string text)
		{
			return int.Parse(text);
		}

		public static string RK(string separator, string[] values)
		{
			return string.Join(separator, values);
		}

		public static string FK(Exception e)
		{
			return e.Message;
		}

		/// <summary>
		/// A null or unparsable value gives the default.
		/// </summary>
		public static int FK(object value, int defaultValue)
		{
			int result;
			if (value == null || !int.TryParse(value.ToString().Trim(), out result))
			{
				return defaultValue;
			}
			return result;
		}

		/// <summary>
		/// "true"/"false" in any case, or "1"/"0"; anything else gives the default.
		/// </summary>
		public static bool FV(object value, bool defaultValue)
		{
			if (value == null)
			{
				return defaultValue;
			}
			string text = value.ToString().Trim();
			if (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1")
			{
				return true;
			}
			if (string.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0")
			{
				return false;
			}
			return defaultValue;
		}

		/// <summary>
		/// The system's default ANSI code page, as code page 0 selects.
		/// </summary>
		private static System.Text.Encoding DefaultEncoding()
		{
			return System.Text.Encoding.GetEncoding(0);
		}

		public static byte[] ur(string text)
		{
			return DefaultEncoding().GetBytes(text);
		}

		public static string up(byte[] data)
		{
			return DefaultEncoding().GetString(data);
		}

		/// <summary>
		/// A null or empty charset falls back to the default code page; an unknown name throws.
		/// </summary>
		public static byte[] RZ(string text, string charset)
		{
			return string.IsNullOrEmpty(charset) ? ur(text) : System.Text.Encoding.GetEncoding(charset).GetBytes(text);
		}

		public static string J(byte[] data, int offset, int count, string charset)
		{
			System.Text.Encoding encoding = string.IsNullOrEmpty(charset) ? DefaultEncoding() : System.Text.Encoding.GetEncoding(charset);
			return encoding.GetString(data, offset, count);
		}

		public static string Qw(byte[] data, string charset)
		{
			return J(data, 0, data.Length, charset);
		}

		public static string Kx(string text, string search, string replacement)
		{
			return text.Replace(search, replacement);
		}

		/// <summary>
		/// The text as an int read with the culture (the current one where none is given); empty
		/// text gives the default and text that is no number an CodedException.
		/// </summary>
		public static int lE(string text, int defaultValue, System.Globalization.CultureInfo culture)
		{
			int value;
			if (jd(text))
			{
				return defaultValue;
			}
			if (!(culture == null ? int.TryParse(text, out value) : int.TryParse(text, System.Globalization.NumberStyles.Any, culture, out value)))
			{
				throw new CodedException("Error parsing int value [" + text + "].");
			}
			return value;
		}

		public static long lw(string text, long defaultValue, System.Globalization.CultureInfo culture)
		{
			long value;
			if (jd(text))
			{
				return defaultValue;
			}
			if (!(culture == null ? long.TryParse(text, out value) : long.TryParse(text, System.Globalization.NumberStyles.Any, culture, out value)))
			{
				throw new CodedException("Error parsing long value [" + text + "].");
			}
			return value;
		}

		public static double J(string text, double defaultValue, System.Globalization.CultureInfo culture)
		{
			double value;
			if (jd(text))
			{
				return defaultValue;
			}
			if (!(culture == null ? double.TryParse(text, out value) : double.TryParse(text, System.Globalization.NumberStyles.Any, culture, out value)))
			{
				throw new CodedException("Error parsing double value [" + text + "].");
			}
			return value;
		}

		public static float Z(string text, float defaultValue, System.Globalization.CultureInfo culture)
		{
			float value;
			if (jd(text))
			{
				return defaultValue;
			}
			if (!(culture == null ? float.TryParse(text, out value) : float.TryParse(text, System.Globalization.NumberStyles.Any, culture, out value)))
			{
				throw new CodedException("Error parsing float value [" + text + "].");
			}
			return value;
		}
	}
}
