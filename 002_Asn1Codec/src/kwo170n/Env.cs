/*
 * Converts a parsed angle in degrees to radians and returns the value as text; only the first
 * argument is used.
 */
namespace kwo170n {
public class Env : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='RADIANS ( float_expression )' desc='Returns the angle in radians of the angle in degrees.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The degrees of the angle as a float expression.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length < 1) {
            // An empty argument list is rejected; any arguments after the first are ignored.
            throw SqlFunctionMessages.f("RADIANS", "You must set one parameter.");
        }

        var val = new double[1];
        if (!SqlFunctionHelpers.w(args[0], val)) {
            SqlFunctionHelpers.D("RADIANS", args[0]);
        }

        // 90 degrees becomes 90 * (Math.PI / 180.0), about 1.5708.
        double degree = val[0];


        // SqlFunctionHelpers.r with a double argument converts degrees to radians; 180 gives about 3.14159.
        string ret = "" + SqlFunctionHelpers.r(degree);
        return ret;
        
    }


}

}
