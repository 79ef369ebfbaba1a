/*
 * Produces a pseudorandom double in [0, 1) as text, seeded by an optional integer argument; extra
 * arguments are ignored.
 */
namespace kwo170n {
public class EnL : TemplateFunctionBase, iw {
    public string Iq() {
        string getinfo = "<mirorel:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></mirorel:info>";
        return getinfo;
    }

    public override string Wq(string[] args) {
        if (args.Length == 0) {
            // Without a seed, SqlFunctionHelpers.r passes kwo170n.E.T() as the seed to P.
            return "" + SqlFunctionHelpers.r();
        } else {
            int[] vals = new int[1];
            if (!SqlFunctionHelpers.Q(args[0], vals)) {
                // SqlFunctionHelpers.a always throws, so an unparsable seed never reaches P.
                SqlFunctionHelpers.a("RAND", args[0]);
            }
            int seed = vals[0];

            // P builds a new Random from the seed on every call, so the same seed always yields
            // the same value.
            return "" + SqlFunctionHelpers.P(seed);

        }
        
    }


}

}
