/*
 * Implements UNICODE: Wq returns the decimal code of the first character of its single argument,
 * and Iq returns fixed help text.
 */
namespace kwo170n {
    using System.Security.Policy;

    public class EEd : TemplateFunctionBase, iw {
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "You must set one parameter.", new object[0]);
            }

            string val;
            if (args[0] == null) {
                // A null argument yields "0" instead of an error.
                val = "" + 0;
            } else { 
                // Reads only the first UTF-16 code unit: "A" gives "65", a surrogate pair gives
                // its high half, and an empty string throws on index 0.
                val = "" + (int)args[0][0];
            }
            return val;
        }

        public string Iq() {
            return @"<mirorel:info title='UNICODE(ncharacter_expression)' desc='Returns the integer value defined by the Unicode standard of the first character of the input expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='ncharacter_expression' desc='The Unicode character expression.' req=true/><output desc='The integer code as defined by the Unicode standard of the first character.' xs:type='int'/></mirorel:info>";
        }
    }
}
