/*
 * Computes a four-character Soundex code. Format keeps the first non-blank character as it is. It
 * then walks the string from its start, mapping letters to digit groups, and appends a digit only
 * when it differs from the last remembered code. The result is padded with '0' to four characters.
 * Null or blank input gives "0000".
 */
using System;

namespace MelmeTro.Formatters
{
    public class soundex : function, MIRORELFormatter
    {

        public string Info()
        {
            string info = "<mirorel:info title='SOUNDEX(character_expression)" + "' desc='Returns the four-character Soundex code, based on how the string sounds when spoken.'>";
            info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
            info += "<input name='character_expression' desc='The alphanumeric expression of character data.' req=true />";
            info += "<output desc='The four-character Soundex code.'/>";
            info += "</mirorel:info>";
            return info;
        }

        public override string Format(string[] param)
        {
            if (param.Length != 1)
            {
                throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must set one parameter.", new object[0]);
            }

            if (param[0] == null)
                return "0000";

            // Only leading spaces and tabs are stripped. An empty or all-blank string gives "0000".
            param[0] = param[0].TrimStart(new char[] { ' ', '\t' });
            if (param[0].Length == 0)
                return "0000";
            // The first character is copied without upper-casing or mapping, so "ashcraft" keeps a
            // lower-case 'a' at the front.
            string result = "" + param[0][0];

            // The walk starts at index 0 so that the first letter's code is stored in last without
            // being appended. This stops "Pfister" from writing a 1 for the F that follows P.
            int i = 0;
            string last = "";

            // Letters are matched regardless of case; vowels add nothing. A code equal to the one
            // before it (also across H or W, and the first letter's) is written once: "Ashcraft" gives "A261".
            while (result.Length < 4 && i < param[0].Length)
            {
                char cur = char.ToUpperInvariant(param[0][i]);
                string code = "";

                switch (cur)
                {
                    case 'B':
                    case 'F':
                    case 'P':
                    case 'V':
                        code = "1";
                        break;
                    case 'C':
                    case 'G':
                    case 'J':
                    case 'K':
                    case 'Q':
                    case 'S':
                    case 'X':
                    case 'Z':
                        code = "2";
                        break;
                    case 'D':
                    case 'T':
                        code = "3";
                        break;
                    case 'L':
                        code = "4";
                        break;
                    case 'M':
                    case 'N':
                        code = "5";
                        break;
                    case 'R':
                        code = "6";
                        break;
                    // Vowels, Y, H, W, digits and other characters get the empty code. Except for
                    // H and W, they also clear last below, so a repeated code after a vowel is
                    // written again.
                    default:
                        break;
                }
                // An empty code passes this test too, but appending it leaves result unchanged, so
                // only digits make the code longer.
                if (i > 0 && code != last)
                    result += code;
                if (cur != 'H' && cur != 'W')
                    last = code;
                ++i;
            }

            // Padding only applies when the input runs out first. For "Lee", L is kept and both
            // E's add nothing, which gives "L000".
            while (result.Length < 4)
            {
                result += '0';
            }

            return result;
        }
    }
}
