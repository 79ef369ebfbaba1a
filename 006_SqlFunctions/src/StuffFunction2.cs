/*
 * Implements STUFF, deleting a run of characters at a 1-based position and inserting a replacement
 * there. Evaluate parses the position and length, returns null for out-of-range values, and joins
 * the kept prefix, the replacement and the kept suffix using StringUtil.Substring.
 */
namespace SqlFunctions {
    using System;

    internal class StuffFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='character_expression' desc='The string expression.' req='true' /><input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' /><input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' /><input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' /><output desc='The new string.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            int start, length;
            if (args == null || args.Length != 4) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set four parameters.", new object[0]);
            }
            // Null source text returns null before anything is parsed.
            if (args[0] == null) {
                return null;
            }
            string text = args[0];
            // A null replacement adds nothing, since string concatenation treats null as empty.
            string replacement = args[3];
            try {
                // The position is converted to 0-based immediately.
                start = int.Parse(args[1]) - 1;
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must specify an integer for the start position.", new object[0]);
            }
            try {
                length = int.Parse(args[2]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must specify an integer for the length.", new object[0]);
            }
            // A start before the first character or past the last, or a negative length, returns
            // null rather than throwing.
            if (start < 0 || start >= text.Length || length < 0) {
                return null;
            }
            // The suffix starts at start plus length, capped at the text length, so a long length
            // deletes to the end. For example ("abcdef", 2, 3, "X") keeps a, inserts X and resumes
            // at index 4, giving aXef.
            return StringUtil.Substring(text, 0, start) + replacement + StringUtil.Substring(text, System.Math.Min(text.Length, start + length));
        }
    }
}
