/*
 * Repeats a string a parsed number of times as SQL REPLICATE, requiring exactly two arguments.
 */
using System;

namespace kwo170n {
public class Enp : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_expression' desc='The string to replicate.' req='true' /><input name='integer_expression' desc='The repeat count.' req='true' /><output desc='The replicated string.'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {

        if (args.Length != 2) {
            throw SqlFunctionMessages.f(StringTools.FA(this), "You must set two parameters.");
        }


        // The null check comes before the count is parsed, so a null string returns an empty
        // string even when the count is invalid.
        if (args[0] == null) {
            return "";
        } else {
            int count = 0;
            try {
                count = Int32.Parse(args[1]);
            } catch (Exception e) {
                // Null, non-numeric and out-of-range counts all fail the parse and are reported
                // with this one message.
                throw SqlFunctionMessages.f("replicate", "You must provide a positive number for the repeat count.");
            }
            // Zero or negative counts return null rather than an empty string.
            if (count < 1) {
                return null;
            } else {
                var bf = new EF();
                string ss = args[0];
                // The string is handed to bf.l once per remaining count, for example three times
                // for a count of "3".
                while (count > 0) {
                    bf.l(ss);
                    count--;
                }
                return bf.ToString();
            }
        }
        
    }


}

}
