/*
 * Implements RIGHT, returning the last count characters of a string through StringUtil.Substring.
 */
namespace SqlFunctions {
    using System;

    internal class RightFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='RIGHT ( character_expression , integer_expression )' desc='Returns the right part of the string with the specified number of characters.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' /><output desc='The substring.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 2) {
                throw ErrorMessages2.CreateException("right", "You must set two parameters.", new object[0]);
            }
            // Null text returns null before the count is checked.
            if (args[0] == null) {
                return null;
            }
            string text = args[0];
            // Starting at -1 means a count that fails to parse lands in the same negative-count
            // error below.
            int count = -1;
            try {
                count = int.Parse(args[1]);
            } catch (System.Exception) {
            }
            if (count < 0) {
                throw ErrorMessages2.CreateException("right", "You must provide a positive number for the characters to count.", new object[0]);
            }
            // The start index is clamped at 0, so a count larger than the string returns the whole
            // string. For example ("hello", "3") starts at 2 and yields llo, and ("hi", "5")
            // yields hi.
            return StringUtil.Substring(text, System.Math.Max(0, text.Length - count), text.Length);
        }
    }
}
