/*
 * Implements YEAR as a template function: Wq checks that there is exactly one argument and returns
 * the formatter's result, while Iq returns fixed XML help text declaring one required input and an
 * int output.
 */
namespace kwo170n {
    using System.Security.Policy;

    /// <summary>
    /// YEAR hands the date string to one shared static MelmeTro.Formatters.YearFormatter with no options.
    /// </summary>
    public class EEL : TemplateFunctionBase, iw {
        private static MelmeTro.Formatters.YearFormatter yearFormatter = new MelmeTro.Formatters.YearFormatter();
        public override string Wq(string[] args) {
            if (args.Length != 1) {
                throw SqlFunctionMessages.f("YEAR", "You must set one parameter.", new object[0]);
            }

            // The cast to string throws if the formatter hands back some other object type; a null
            // result passes through as null.
            return (string)yearFormatter.Format(args[0], new string[0]);
        }

        public string Iq() {
            string info = @"<mirorel:info title='YEAR(date)' desc='Returns the integer that specifies the year of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='date' desc='The datetime string.' req=true/><output desc='The integer that specifies the year of the specified date.' xs:type='int'/></mirorel:info>";

            return info;
        }
    }
}
