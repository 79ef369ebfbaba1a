/*
 * Escapes a string for use inside a double-quoted literal, using the short backslash escapes that
 * JSON uses. These cover the quote, backslash and slash, and the newline, carriage return, tab,
 * backspace and form-feed controls. Other characters, including other control characters, pass
 * through unchanged, and null comes back as null.
 */
using System.Linq;

namespace SqlFunctions
{
    internal sealed class StringEscaper
    {
        public static string Escape(string value)
        {
            if (value == null)
            {
                return value;
            }
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char ch = value[i];
                if (ch == '"')
                {
                    builder.Append("\\\"");
                }
                else if (ch == '\n')
                {
                    builder.Append("\\n");
                }
                else if (ch == '\r')
                {
                    builder.Append("\\r");
                }
                else if (ch == '\t')
                {
                    builder.Append("\\t");
                }
                else if (ch == '\b')
                {
                    builder.Append("\\b");
                }
                else if (ch == '\f')
                {
                    builder.Append("\\f");
                }
                else if (ch == '/')
                {
                    // The slash is escaped too, so the text a"b/c becomes a\"b\/c.
                    builder.Append("\\/");
                }
                else if (ch == '\\')
                {
                    builder.Append("\\\\");
                }
                else
                {
                    builder.Append(ch);
                }
            }
            return builder.ToString();
        }
    }
}
