/*
 * Implements SUBSTRING with a 1-based start. It clamps the start and end to the string instead of
 * failing for most out-of-range values.
 */
namespace SqlFunctions {
    using System;

    internal class SubstringFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            if (args == null || args.Length != 3) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set three parameters.", new object[0]);
            }
            // Null text returns null.
            if (args[0] == null) {
                return null;
            }
            string text = args[0];
            // A start that fails to parse stays at -1 and, like any start of 1 or below, is
            // clamped to the first character.
            int start = -1;
            try {
                start = int.Parse(args[1]) - 1;
            } catch (System.Exception) {
            }
            if (start < 0) {
                start = 0;
            }
            // A start beyond the end gives an empty string before the length is parsed, so a bad
            // length is not reported in that case.
            if (start >= text.Length) {
                return "";
            }
            // An unparseable length stays -1 and is reported with the negative-length error.
            int length = -1;
            try {
                length = int.Parse(args[2]);
            } catch (System.Exception) {
            }
            if (length < 0) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must specify a positive number for the length.", new object[0]);
            }
            // The end index is start plus length, capped at the text length. For example ("hello",
            // 2, 3) gives start 1 and end 4 and returns ell.
            return StringUtil.Substring(text, start, System.Math.Min(text.Length, start + length));
        }
    }
}
