/*
 * Returns the base-10 logarithm of its first argument, parsed as a double, as text; extra
 * arguments are ignored.
 */
using System;

namespace kwo170n {
public partial class Log10Formatter : TemplateFunctionBase, iw {
    public string Iq() {
    string getinfo = "<mirorel:info title='LOG10 ( float_expression )' desc='Returns the base-10 logarithm of the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The expression of type float.' required='true' /><output desc='The base 10 logarithm of the specified float expression.' xs:type='double'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length < 1) {
            throw SqlFunctionMessages.f("LOG10", "You must set one parameter.");
        }

        var val = new double[1];

        // SqlFunctionHelpers.w uses double.Parse, so the text is read with the current culture; on
        // failure D throws.
        if (!SqlFunctionHelpers.w(args[0], val)) {
            SqlFunctionHelpers.D("LOG10", args[0]);
        }

        // "1000" gives "3"; "0" gives negative infinity and a negative value gives NaN, and both
        // become text rather than errors.
        string ret = "" + Math.Log10(val[0]);
        return ret;
        
    }

}

}
