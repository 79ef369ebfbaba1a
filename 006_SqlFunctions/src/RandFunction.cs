/*
 * Implements RAND, returning a pseudorandom double as text, either unseeded or from an integer
 * seed.
 */
namespace SqlFunctions {
    internal class RandFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='RAND ( [ integer_seed ] )' desc='Returns a pseudorandom float value from 0 through 1, exclusive.'><ns prefix=SqlMath        name=http://www.sqlfunctions.example/formatters/string /><input name='seed' desc='The optional integer expression that specifies the seed value. If seed is not specified, a seed value at random will be assigned.' /><output desc='The random number generated.' xs:type='double'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // With no arguments NumericHelper.NextRandom supplies the value.
            if (args.Length == 0) {
                return NumericHelper.NextRandom().ToString();
            }
            // The seed must parse as an integer, otherwise ThrowCastInteger is called with the
            // text. Only the first argument is read, and the value comes from
            // NumericHelper.SeededRandom.
            int[] seed = new int[1];
            if (!NumericHelper.TryParseInt(args[0], seed)) {
                NumericHelper.ThrowCastInteger("RAND", args[0]);
            }
            return NumericHelper.SeededRandom(seed[0]).ToString();
        }
    }
}
