/*
 * Returns a backslash-escaped copy of a string for use inside a double-quoted literal, or null for
 * null input.
 */
using System.Text;

namespace Ciphers
{
	internal sealed class StringEscaper
	{
		public static string Escape(string value)
		{
			if (value == null)
			{
				return null;
			}
			StringBuilder builder = new StringBuilder();
			int index = 0;
			while (index < value.Length)
			{
				// Only the quote, newline, carriage return, tab, backspace, form feed, slash and
				// backslash are escaped, and any other character, control characters included, is
				// copied unchanged. Example: a/"b becomes a\/\"b.
				char c = value[index];
				if (c == '"')
				{
					builder.Append("\\\"");
				}
				else
				{
					if (c == '\n')
					{
						builder.Append("\\n");
					}
					else
					{
						if (c == '\r')
						{
							builder.Append("\\r");
						}
						else
						{
							if (c == '\t')
							{
								builder.Append("\\t");
							}
							else
							{
								if (c == '\b')
								{
									builder.Append("\\b");
								}
								else
								{
									if (c == '\f')
									{
										builder.Append("\\f");
									}
									else
									{
										if (c == '/')
										{
											builder.Append("\\/");
										}
										else
										{
											if (c == '\\')
											{
												builder.Append("\\\\");
											}
											else
											{
												builder.Append(c);
											}
										}
									}
								}
							}
						}
					}
				}
				index = index + 1;
			}
			return builder.ToString();
		}
	}
}
