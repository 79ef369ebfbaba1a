/*
 * Holds a parameter key and raw value. Unescape turns the raw text into a usable value, and Quote
 * turns it into a comma-safe quoted form.
 */
namespace Ciphers {
    internal sealed class StringLiteral {
        public string Key;
        public string RawValue;
        /// <summary>
        /// Null or empty input gives null. A backslash escapes the next character: \\ gives \, \"
        /// gives ", and \n gives a newline; before any other character the backslash is dropped.
        /// Unescaped double quotes are removed, so "x\"y" gives x"y.
        /// </summary>
        public string Unescape() {
            if (StringUtil2.IsNullOrEmpty(RawValue)) {
                return null;
            }
            TextBuilder builder = new TextBuilder(AtomFeedWriter3.GetStringLength<string>(RawValue, 'ͮ', 786));
            bool escaped = false;
            for (int index = 0; index < AtomFeedWriter3.GetStringLength<string>(RawValue, '5', 73); index++) {
                char current = KeyParser.GetCharAt<string>(RawValue, index, 331, 'ō');
                switch (current) {
                case '\\':
                    if (escaped) {
                        builder.AppendChar(current);
                        escaped = false;
                    } else {
                        escaped = true;
                    }
                    break;
                case '"':
                    if (escaped) {
                        builder.AppendChar(current);
                        escaped = false;
                    }
                    break;
                case 'n':
                    if (escaped) {
                        builder.AppendChar('\n');
                        escaped = false;
                    } else {
                        builder.AppendChar(current);
                    }
                    break;
                default:
                    escaped = false;
                    builder.AppendChar(current);
                    break;
                }
            }
            return builder.ToString();
        }
        /// <summary>
        /// Quotes only when the escaped value contains a comma, escaping inner double quotes first.
        /// A value a,b that EscapeValue leaves as is becomes "a,b".
        /// </summary>
        public string Quote() {
            string value = StringUtil2.EscapeValue(RawValue);
            if (DotIndexFinder.IndexOfChar<string>(value, ',', 330, 300) > -1) {
                value = FormatPart.ReplaceText<string, string, string>(value, "\"", "\\\"", 782, 888);
                value = Pbkdf2.JoinStrings<string, string, string>("\"", value, "\"", 'ġ', 'ĩ');
            }
            return value;
        }
        public StringLiteral() {
        }
    }
}
