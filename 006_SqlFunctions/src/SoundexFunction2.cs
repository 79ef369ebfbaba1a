/*
 * Implements SOUNDEX, producing a four-character code of the first character followed by up to
 * three digits from a letter-to-digit table, padded with zeros. The loop walks the upper-cased
 * input, appends a digit for each coded letter, and removes digits that come from the first letter
 * or repeat the previous code.
 */
namespace SqlFunctions {
    using System;

    internal class SoundexFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SOUNDEX(character_expression)' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='character_expression' desc='The alphanumeric expression of character data.' req=true /><output desc='The four-character Soundex code.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 1) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set one parameter.", new object[0]);
            }
            // Null or empty input returns "0000" instead of a letter code.
            if (string.IsNullOrEmpty(args[0])) {
                return "0000";
            }
            // Upper-casing writes back into the caller's args array, so the caller sees the
            // changed element.
            args[0] = args[0].ToUpper();
            // The first character is kept as it is, even if it is not a letter.
            string code = args[0][0].ToString();
            char last = '\0';
            // The loop stops once four characters are collected.
            for (int index = 0; index < args[0].Length && code.Length < 4; index++) {
                // before records the length so a digit added in this pass can be detected and
                // removed.
                int before = code.Length;
                switch (args[0][index]) {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        code += '1';
                        break;
                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        code += '2';
                        break;
                    case 'D':
                    case 'T':
                        code += '3';
                        break;
                    case 'L':
                        code += '4';
                        break;
                    case 'M':
                    case 'N':
                        code += '5';
                        break;
                    case 'R':
                        code += '6';
                        break;
                }
                // current is the digit just appended, or \0 when the character has no code, such
                // as vowels, H, W, Y and digits.
                char current = code.Length > before ? code[code.Length - 1] : '\0';
                // A digit from the first character is dropped because the letter already stands
                // for it. A digit equal to the previous code is also dropped, so BB contributes
                // only once.
                if (current != '\0' && (index == 0 || current == last)) {
                    code = code.Substring(0, before);
                }
                // H and W leave last unchanged, so letters with the same code on either side of
                // them still merge. Other uncoded characters reset last to \0 and let a repeat
                // count again, so ASHCRAFT gives A261.
                if (current != '\0' || (args[0][index] != 'H' && args[0][index] != 'W')) {
                    last = current;
                }
            }
            // Short results are padded, so "A" becomes A000.
            while (code.Length < 4) {
                code += '0';
            }
            return code;
        }
    }
}
