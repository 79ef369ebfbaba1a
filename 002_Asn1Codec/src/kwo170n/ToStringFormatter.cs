/*
 * Implements TOSTRING as a pass-through: Wq returns its first argument unchanged, and Iq returns
 * fixed help text.
 */
namespace kwo170n {
    using System.Security.Policy;

    public class ToStringFormatter : TemplateFunctionBase, iw {
        public override string Wq(string[] args) {
            string val;
            // A null or empty argument array gives an empty string, yet a null first argument is
            // returned as null; extra arguments are ignored.
            if (args != null && args.Length > 0) {
                val = args[0];
            } else {
                val = "";
            }

            return val;
        }

        public string Iq() {
            return @"<mirorel:info title='TOSTRING(string_value1)' desc='Converts the value of this instance to its equivalent string representation.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The string to be converted.' req=true/><output desc='The string value.' /></mirorel:info>";
        }
    }
}
