/*
 * Implements the PATINDEX function by turning a SQL-style pattern into a .NET regular expression
 * and reporting the 1-based position of its first match. Info returns a fixed XML description of
 * the inputs and output. Evaluate reads the pattern from the first argument and searches the
 * second.
 */
namespace SqlFunctions {
    using System;

    internal class PatIndexFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='PATINDEX(pattern, expression)' desc='Returns the starting position of the first occurrence of the pattern in the expression. Returns 0 if the pattern is not found.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='pattern' desc='The character expression that contains the sequence to be found. The wild-card character % can be used only at the start or end of the expression.' req='true'/><input name='expression' desc='The expression, typically a column, to search for the pattern.' req='true'/><output desc='The starting position of the first occurrence of the pattern in the expression.' xs:type='int'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // A null or empty pattern yields null rather than a position.
            if (args[0] == null || args[0].Length == 0) {
                return null;
            }
            string pattern = args[0];
            bool leadingWildcard = pattern.StartsWith("%");
            bool trailingWildcard = pattern.EndsWith("%");
            // Only a leading and/or trailing % is handled. Both are stripped for an unanchored
            // search, a leading % alone becomes an end anchor $, and a trailing % alone becomes a
            // start anchor ^. For example %ab becomes ab$ and ab% becomes ^ab, while a pattern
            // with no % returns 0 without searching.
            if (leadingWildcard && trailingWildcard) {
                pattern = StringUtil.Substring(pattern, 1, pattern.Length - 1);
            } else if (leadingWildcard) {
                pattern = StringUtil.Substring(pattern, 1) + "$";
            } else if (trailingWildcard) {
                pattern = "^" + StringUtil.Substring(pattern, 0, pattern.Length - 1);
            } else {
                return "0";
            }
            TextBuilder builder = new TextBuilder();
            for (int index = 0; index < pattern.Length; index++) {
                char ch = pattern[index];
                // Each _ is rewritten as .+ in the expression, and every other character is copied
                // through unchanged.
                if (ch == '_') {
                    builder.Append(".+");
                } else {
                    builder.Append(ch);
                }
            }
            pattern = builder.ToString();
            // Singleline lets . match newlines, so an underscore can span a line break in the
            // searched text.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Singleline);
            System.Text.RegularExpressions.Match match = regex.Match(args[1]);
            if (match.Success) {
                // Match.Index is 0-based, so 1 is added: a match at the first character returns
                // "1".
                return (match.Index + 1).ToString();
            }
            return "0";
        }
    }
}
