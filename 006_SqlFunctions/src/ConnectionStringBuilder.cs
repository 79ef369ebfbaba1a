/*
 * Builds a connection string one pair at a time in a form ConnectionStringParser reads back. Pairs
 * are separated by ';' and each '=' in a key is doubled, which the parser's StateEquals reads as a
 * literal '='.
 */
using System.Text.RegularExpressions;

namespace SqlFunctions {
    internal class ConnectionStringBuilder {
        public void AppendPair(string key, string value) {
            Append(buffer, key, value);
        }
        public string BuildString() {
            return buffer.ToString();
        }
        private static void Append(TextBuilder builder, string key, string value) {
            if (key == null) {
                return;
            }
            if (builder.GetLength() > 0 && builder.CharAt(builder.GetLength() - 1) != ';') {
                builder.TO(";");
            }
            builder.TO(key.Replace("=", "=="));
            builder.TO("=");
            if (value == null) {
                return;
            }
            // A value with no quote, '=', ';', whitespace or control character is written bare. An
            // empty string also matches and is written as '', so it stays distinct from a null
            // value, which leaves just key=.
            if (PlainValuePattern.IsMatch(value)) {
                builder.TO(value.Equals("") ? "''" : value);
            } else if (value.IndexOf('"') > -1 && value.IndexOf('\'') == -1) {
                builder.TO('\'');
                builder.TO(value);
                builder.TO('\'');
            } else {
                builder.TO('"');
                builder.TO(value.Replace("\"", "\"\""));
                builder.TO('"');
            }
        }
        private TextBuilder buffer = new TextBuilder();
        public ConnectionStringBuilder() {
        }
        private static Regex PlainValuePattern = new Regex("^[^\"'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);
    }
}
