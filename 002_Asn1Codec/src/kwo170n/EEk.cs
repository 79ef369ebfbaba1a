/*
 * Implements SUBSTRING with a 1-based start: Wq clips the requested range to the string, and Iq
 * returns fixed help text.
 */
namespace kwo170n {
    using System;
    using System.Security.Policy;

    public class EEk : TemplateFunctionBase, iw {
        public override string Wq(string[] args) {
            if (args == null || args.Length != 3) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "You must set three parameters.", new object[0]);
            }

	    string str = "";
            if (args[0] == null) {
		return null;
            } else { 
                str = args[0];
            }

            int start = -1;
            try {
                // Converts the 1-based start to an index; unparsable text leaves -1, and both that
                // and a start of 0 or below are clamped to index 0.
                start = int.Parse(args[1]) - 1;
            } catch (Exception) { }

            if (start < 0) {
                start = 0;
            }
            // A start past the end returns empty before the length is parsed, so a bad length goes
            // unreported in that case.
            if (start >= str.Length) {
                return "";
            }

            int size = -1;
            try {
                size = int.Parse(args[2]);
            } catch (Exception) { }
            // An unparsable or negative length raises an error; a length of 0 returns an empty
            // string.
            if (size < 0) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "You must specify a positive number for the length.", new object[0]);
            }

            // The length is clipped to what remains: "abcdef" with start 5 and length 10 gives
            // index 4, then Min(2, 10) = 2, so "ef".
            return str.Substring(start, Math.Min(str.Length - start, size));
        }

        public string Iq() {
            return @"<mirorel:info title='SUBSTRING(expression,integer_start,integer_length)' desc='Returns the part of the string with the specified length; starts at the specified index.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expression' desc='The character string.' req='true' /><input name='start' desc='The positive integer that specifies the start index of characters to return.' req='true'/><input name='length' desc='The positive integer that specifies how many characters will be returned.' req='true'/><output desc='The part of the string.'/></mirorel:info>";
        }
    }
}
