/*
 * Implements SPACE, returning a string of as many spaces as the parsed count.
 */
namespace SqlFunctions {
    using System;

    internal class SpaceFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SPACE(repeatcount)' desc='Returns the string that consists of repeated spaces.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='repeatcount' desc='The number of spaces.' required='true' /><output desc='The string of spaces.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 1) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set one parameter.", new object[0]);
            }
            // Null returns an empty string.
            if (args[0] == null) {
                return "";
            }
            // Starting at 0 and swallowing parse errors means unparseable text, like a zero or
            // negative count, yields an empty string rather than an error.
            int count = 0;
            try {
                count = int.Parse(args[0]);
            } catch (System.Exception) {
            }
            string spaces = "";
            // Spaces are added one at a time by string concatenation, so "3" gives three spaces.
            while (count > 0) {
                spaces += ' ';
                count--;
            }
            return spaces;
        }
    }
}
