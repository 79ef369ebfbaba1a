/*
 * Computes a logarithm of a parsed number and returns it as text. It is natural by default, or in
 * a base given as an optional second argument; arguments past the second are ignored.
 */
using System;

namespace kwo170n {
public class Eki : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='LOG ( float_expression [, base ] )' desc='Returns the natural logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='base' desc='The optional integer argument that sets the base for the logarithm.'/><output desc='The natural logarithm.' xs:type='double'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length < 1) {
            throw SqlFunctionMessages.f("LOG", "At least one parameter is required.");
        }

        // SqlFunctionHelpers.w fills this one-element array with the parsed value. The base reuses
        // it, which is why num is copied out first.
        var val = new double[1];

        // SqlFunctionHelpers.D always throws, so a value that fails to parse never reaches the arithmetic below.
        if (!SqlFunctionHelpers.w(args[0], val)) {
            SqlFunctionHelpers.D("LOG", args[0]);
        }
        double num = val[0];

        // With no base argument, the divisor is Math.Log(Math.E), which is 1, so the result is the
        // natural logarithm.
        double base_ = Math.E;
        if (args.Length > 1) {
            if (!SqlFunctionHelpers.w(args[1], val)) {
                SqlFunctionHelpers.D("LOG", args[1]);
            }
            base_ = val[0];
        }

        // Change of base: for "8" and "2" this is ln 8 / ln 2, about 3.
        string ret = "" + (Math.Log(num) / Math.Log(base_));
        return ret;
        
    }


}

}
