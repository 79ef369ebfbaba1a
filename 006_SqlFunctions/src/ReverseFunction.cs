/*
 * Implements REVERSE by loading the string into a TextBuilder and returning its reversed contents.
 */
namespace SqlFunctions {
    using System;

    internal class ReverseFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='REVERSE ( string_expression )' desc='Returns the reverse order of the string expression.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='string_expression' desc='The string.' required='true' /><output desc='The reversed string.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Exactly one argument is accepted.
            if (args.Length != 1) {
                throw ErrorMessages2.CreateException("reverse", "You must set one parameter.", new object[0]);
            }
            // Null input passes through as null, before a TextBuilder is built from it.
            if (args[0] == null) {
                return null;
            }
            TextBuilder builder = new TextBuilder(args[0]);
            // The reversal itself is done by TextBuilder.Reverse, and the result is turned back
            // into a string.
            return builder.Reverse().ToString();
        }
    }
}
