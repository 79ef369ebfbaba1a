/*
 * Implements RTRIM by passing its single argument to a shared TrimEndFormatter with no extra
 * options.
 */
namespace SqlFunctions {
    using SqlFunctions;

    internal class RtrimFunction2 : FunctionBase, RssFormatterBase {
        /// <summary>
        /// One static formatter is reused across all calls and instances.
        /// </summary>
        private static TrimEndFormatter trimEndFormatter = new TrimEndFormatter();

        public string Info() {
            string info = "<mirorel:info title='RTRIM(character_expression)' desc='Returns the character expression after it removes trailing blanks.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><output desc='The character expression with no trailing blanks.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Exactly one argument is required, and any handling of a null value is left to the
            // formatter.
            if (args.Length != 1) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set one parameter.", new object[0]);
            }
            // The empty array means the formatter receives no additional settings.
            return trimEndFormatter.Format(args[0], new string[0]);
        }
    }
}
