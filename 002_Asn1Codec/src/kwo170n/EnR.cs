/*
 * Converts an integer code argument to the single UTF-16 character with that code and returns it
 * as a one-character string.
 */
using System;

namespace kwo170n {
public partial class EnR : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='NCHAR(integer_expression)' desc='Returns the Unicode character with the specified integer code as defined by the Unicode standard.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255. ' req=true/><output desc='The Unicode character corresponding to the specified integer code.'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length != 1) {
            throw SqlFunctionMessages.f(StringTools.FA(this), "You must set one parameter.");
        }

        string ret;
        if (args[0] == null) {
            // A null argument gives a string holding the character with code 0, not null.
            ret = "" + ((char)0);
        } else {
            // Stays -1 when parsing fails or overflows, so such input falls into the out-of-range
            // branch and yields null.
            int number = -1;
            try {
                number = Int32.Parse(args[0]);
            } catch (Exception e) {
            }
            // Accepted codes are 0 through 65535, one char each; for example "65" gives "A".
            if (number < 0 || number > 0xFFFF) {
                ret = null;
            } else {
                ret = "" + ((char)number);
            }
        }

        return ret;
        
    }

}

}
