namespace Asn1Codec
{
    /// <summary>
    /// Escapes text for use inside a script string literal.
    /// </summary>
    internal sealed class StringEscaper {
        /// <summary>
        /// Escapes quotes, backslashes, slashes and control characters in the passed in text.
        /// </summary>
        /// <param name="text">String to be escaped</param>
        /// <returns>Escaped text as a String</returns>
        public static string EscapeString(string text) {
            if (text == null) {
                return text;
            }
            TextBuilder builder = new TextBuilder();
            for (int i = 0; i < ValueHelper.MeasureStringLength<string>(text, 227, 246); i++) {
                char ch = ColumnVisitor.ReadCharAt<string>(text, i, 'ƺ', 'Ǖ');
                if (ch == '"') {
                    builder.Append("\\\"");
                } else if (ch == '\n') {
                    builder.Append("\\n");
                } else if (ch == '\r') {
                    builder.Append("\\r");
                } else if (ch == '\t') {
                    builder.Append("\\t");
                } else if (ch == '\b') {
                    builder.Append("\\b");
                } else if (ch == '\f') {
                    builder.Append("\\f");
                } else if (ch == '/') {
                    builder.Append("\\/");
                } else if (ch == '\\') {
                    builder.Append("\\\\");
                } else {
                    builder.Append(ch);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Helper class to pass out SQL statements.
        /// </summary>
        internal sealed class CommandList {
            /// <summary>
            /// The list of statements generated.
            /// </summary>
            internal System.Collections.Generic.IList<System.Data.IDbCommand> Commands;

            internal CommandList() {
            }
        }
    }
}
