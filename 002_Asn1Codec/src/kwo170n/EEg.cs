/*
 * Implements TRIM as a template function: Wq requires exactly one argument and returns the
 * formatter's result cast to string, and Iq returns fixed help text.
 */
namespace kwo170n {
    using System.Security.Policy;

    /// <summary>
    /// TRIM hands off to one shared static trim formatter, so that formatter is used by every call.
    /// </summary>
    public class EEg : TemplateFunctionBase, iw {
        private static MelmeTro.Formatters.trim trimFormatter = new MelmeTro.Formatters.trim();
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw SqlFunctionMessages.f(StringTools.FA(this), "You must set one parameter.", new object[0]);
            }

            // The argument goes to the formatter unchanged with an empty options array; a
            // non-string result would make the cast throw.
            return (string)trimFormatter.Format(args[0], new string[0]);
        }

        public string Iq() {
            return @"<mirorel:info title='TRIM(character_expression)' desc='Returns the character expression with leading and trailing blanks removed.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with leading and trailing blanks removed.'/></mirorel:info>";
        }
    }
}
