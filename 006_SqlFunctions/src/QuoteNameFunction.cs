/*
 * Implements QUOTENAME, wrapping an identifier in delimiters and doubling any closing delimiter
 * inside it. Evaluate validates one or two arguments, picks the delimiter, then builds the quoted
 * string in a TextBuilder.
 */
namespace SqlFunctions {
    internal class QuoteNameFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='QUOTENAME(character_string [, quote_character])' desc='Returns a valid SQL Server-delimited identifier by adding the necessary delimiters to the specified Unicode string.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='character_string' desc='The string of Unicode character data. The string is limited to 128 characters. Inputs greater than 128 characters return null.' req='true' /><input name='quote_character' desc='The optional single character to be used as the delimiter. Can be a single quotation mark, a left or right bracket, or a double quotation mark. If quote_character is not specified brackets are used.' /><output desc='The quoted string.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Zero arguments or more than two throw.
            if (args.Length < 1) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "At least one parameter is required.", new object[0]);
            }
            if (args.Length > 2) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set two parameters.", new object[0]);
            }
            // Null, empty or over-128-character input returns null instead of throwing.
            if (args[0] == null || args[0].Length == 0 || args[0].Length > 128) {
                return null;
            }
            string text = args[0];
            char quote;
            // Only the first character of the second argument is used. A missing, null or empty
            // second argument falls back to brackets.
            if (args.Length > 1 && args[1] != null && args[1].Length > 0) {
                quote = args[1][0];
            } else {
                quote = ']';
            }
            // An opening bracket is normalised to the closing one so both bracket forms follow the
            // same path.
            if (quote == '[') {
                quote = ']';
            }
            TextBuilder builder = new TextBuilder();
            // With brackets the opening delimiter is [ while the closing and escaped one is ]. Any
            // other quote character both opens and closes.
            if (quote == ']') {
                builder.Append('[');
            } else {
                builder.Append(quote);
            }
            for (int index = 0; index < text.Length; index++) {
                char ch = text[index];
                // Only the closing delimiter is doubled: with brackets a]b becomes [a]]b], while a
                // [ inside is left as is.
                if (ch == quote) {
                    builder.Append(ch).Append(ch);
                } else {
                    builder.Append(ch);
                }
            }
            builder.Append(quote);
            return builder.ToString();
        }
    }
}
