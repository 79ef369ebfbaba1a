/*
 * Implements UPPER: Wq upper-cases its single argument, and Iq returns fixed help text.
 */
namespace kwo170n {
    using System;

    public class UpperFormatter : TemplateFunctionBase, iw {
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw SqlFunctionMessages.f("upper", "You must set one parameter.", new object[0]);
            }

            string result;
            // A null argument passes through as null rather than raising an error.
            if (args[0] == null) {
                result = null;
            } else { 
                result = args[0].ToUpper();
            }

            return result;
        }

        public string Iq() {
            return @"<mirorel:info title='UPPER ( character_expression )' desc='Returns the character expression with lowercase character data converted to uppercase.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' required='true' /><output desc='The string in uppercase.'/></mirorel:info>";
        }
    }
}
