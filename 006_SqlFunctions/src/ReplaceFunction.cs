/*
 * Implements REPLACE as an adapter over a shared ReplaceFormatter. Evaluate checks the three
 * arguments, then hands the source string and a separate array holding the pattern and replacement
 * to the formatter.
 */
namespace SqlFunctions {
    using SqlFunctions;

    internal class ReplaceFunction : FunctionBase, RssFormatterBase {
        /// <summary>
        /// One formatter instance is shared by every ReplaceFunction through this static field.
        /// </summary>
        private static ReplaceFormatter replaceFormatter = new ReplaceFormatter();

        public string Info() {
            string info = "<mirorel:info title='REPLACE(string_expression, string_pattern, string_replacement)' desc='Replaces all occurrences of a string with another string.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='string_expression' desc='The string expression to be searched. Can be a character or binary data type.' req='true' /><input name='string_pattern' desc='The substring to be found. Cannot be an empty string.' req='true'/><input name='string_replacement' desc='The replacement string.' req='true'/><output desc='The new string.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // A null array, or any count other than three, throws.
            if (args == null || args.Length != 3) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set three parameters.", new object[0]);
            }
            // A null in any position yields null before the formatter is called.
            if (args[0] == null || args[1] == null || args[2] == null) {
                return null;
            }
            // The formatter takes the source string separately and expects the pattern, then the
            // replacement, in its own two-element array.
            string[] replaceArgs = new string[2];
            replaceArgs[0] = args[1];
            replaceArgs[1] = args[2];
            return replaceFormatter.Evaluate(args[0], replaceArgs);
        }
    }
}
