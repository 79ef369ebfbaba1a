using System;
using System.Text;

namespace kwo170n
{
	/// <summary>
	/// One "name=value" configuration setting. A name with no '=' is a flag only; a quoted value
	/// loses its quotes (and, when asked, has \r, \n, \t and \x escapes expanded); "name[2]" gives
	/// the name "name" with index text "2".
	/// </summary>
	internal sealed class RTZ
	{
		private string key = "";

		private string value = "";

		private bool flagOnly;

		private string indexText = "";

		public RTZ(string text) : this(text, false)
		{
		}

		public RTZ(string text, bool unescape)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			int index = text.IndexOf('=');
			if (index == -1)
			{
				flagOnly = true;
				key = text.Trim();
			}
			else
			{
				key = text.Substring(0, index).Trim();
				if (index < text.Length - 1)
				{
					value = text.Substring(index + 1).Trim();
				}
				// Only a value that starts with a quote loses its quotes; the closing one is optional.
				if (value.StartsWith("\""))
				{
					int end = value.Length;
					if (end > 1 && value[end - 1] == '"')
					{
						end--;
					}
					value = value.Substring(1, end - 1);
					if (unescape)
					{
						StringBuilder builder = new StringBuilder();
						for (int i = 0; i < value.Length; i++)
						{
							// A backslash that ends the value stays; an unknown escape keeps the
							// escaped character.
							if (value[i] == '\\' && i + 1 < value.Length)
							{
								i++;
								char c = value[i];
								builder.Append(c == 'r' ? '\r' : c == 'n' ? '\n' : c == 't' ? '\t' : c);
							}
							else
							{
								builder.Append(value[i]);
							}
						}
						value = builder.ToString();
					}
				}
			}
			index = key.IndexOf('[');
			if (index != -1)
			{
				int end = key.IndexOf(']', index);
				if (end < 0)
				{
					end = key.Length;
				}
				indexText = key.Substring(index + 1, end - (index + 1)).Trim();
				key = key.Substring(0, index) + (end == key.Length ? "" : key.Substring(end + 1));
			}
		}

		public bool y(string name)
		{
			return key.Equals(name);
		}

		public bool a()
		{
			return flagOnly;
		}

		public string C()
		{
			return value;
		}

		public string m()
		{
			return value;
		}

		/// <summary>
		/// "1", "yes", "true" and "0", "no", "false", matched exactly; anything else is error 202.
		/// </summary>
		public bool B()
		{
			string text = value.Trim();
			if (text == "1" || text == "yes" || text == "true")
			{
				return true;
			}
			if (text == "0" || text == "no" || text == "false")
			{
				return false;
			}
			throw new CodedException(202, "Error parsing boolean value \"" + key + "\": [" + value + "]");
		}

		/// <summary>
		/// Decimal, or hexadecimal after a lowercase "0x"; anything else is error 202.
		/// </summary>
		public int yx()
		{
			try
			{
				string text = value.Trim();
				return text.StartsWith("0x") ? (int)ParseNumber(text) : int.Parse(text);
			}
			catch (Exception)
			{
				throw new CodedException(202, "Error parsing integer value \"" + key + "\": [" + value + "]");
			}
		}

		public long yy()
		{
			try
			{
				return ParseNumber(value.Trim());
			}
			catch (Exception)
			{
				throw new CodedException(202, "Error parsing long value \"" + key + "\": [" + value + "]");
			}
		}

		private static long ParseNumber(string text)
		{
			return text.StartsWith("0x") ? Convert.ToInt64(text.Substring(2), 16) : long.Parse(text);
		}
	}
}
