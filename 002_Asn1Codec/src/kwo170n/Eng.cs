/*
 * Returns the constant pi as text and rejects any argument, as a SQL PI function.
 */
using System;

namespace kwo170n {
public class Eng : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='PI ( )' desc='Returns the constant value of pi.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><output desc='The constant value of pi.' xs:type='double'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length > 0) {
            throw SqlFunctionMessages.f("PI", "No parameters are accepted.");
        }

        // The default double-to-string conversion produces the text, so its digits and decimal
        // separator follow the runtime's formatting.
        string ret = "" + Math.PI;
        return ret;
        
    }


}

}
