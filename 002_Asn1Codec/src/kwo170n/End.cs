/*
 * Raises one parsed number to the power of another and returns the result as text, requiring
 * exactly two arguments.
 */
using System;

namespace kwo170n {
public class End : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='POWER ( float_expression , y )' desc='Returns the value of the specified expression raised to the specified power.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression.' required='true' /><input name='y' desc='The power to raise float_expression to.' required='true' /><output desc='The value of the specified expression raised to the specified power.' xs:type='double'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length != 2) {
            throw SqlFunctionMessages.f("POWER", "Two parameters are required.");
        }

        // Both parses share this output slot; num is copied out before the second parse overwrites
        // val[0].
        var val = new double[1];

        if (!SqlFunctionHelpers.w(args[0], val)) {
            // D always throws, so a bad base or exponent stops here with the offending text in the
            // message.
            SqlFunctionHelpers.D("POWER", args[0]);
        }

        double num = val[0];
        if (!SqlFunctionHelpers.w(args[1], val)) {
            SqlFunctionHelpers.D("POWER", args[1]);
        }
        double exponent = val[0];

        // Math.Pow decides the edge cases: "2" and "10" give "1024", while a negative base with a
        // fractional exponent gives NaN.
        string ret = "" + Math.Pow(num, exponent);
        return ret;
        
    }


}

}
