/*
 * Lowercases a single string argument as a SQL LOWER function, with Iq supplying its descriptive
 * metadata and Wq doing the work.
 */
using System;

namespace kwo170n {
public class EkZ : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='LOWER ( character_expression )' desc='Returns the character expression with the uppercase character data converted to lowercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in lowercase.'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        // Any count other than one, including none, is rejected before args[0] is read.
        if (args.Length != 1) {
            throw SqlFunctionMessages.f("lower", "You must set one parameter.");
        }

        object ret;
        if (args[0] == null) {
            ret = null;
        } else {
            // InvariantCulture keeps the result independent of the thread's culture; for example
            // "AbC" becomes "abc".
            ret = args[0].ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }

        return ret as string;
        
    }
}

}
