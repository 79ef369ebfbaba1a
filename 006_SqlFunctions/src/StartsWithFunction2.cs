/*
 * Implements STARTSWITH by delegating to a shared StartsWithFormatter and asking it to produce "1"
 * or "0".
 */
namespace SqlFunctions {
    using SqlFunctions;

    internal class StartsWithFunction2 : FunctionBase, RssFormatterBase {
        /// <summary>
        /// One static formatter is shared by all instances.
        /// </summary>
        private static StartsWithFormatter startsWithFormatter = new StartsWithFormatter();

        public string Info() {
            string info = "<mirorel:info title='STARTSWITH(character_expression, character_prefix)' desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='character_expression' desc='The character expression.' req='true'/><input name='character_prefix' desc='The character prefix to search for.' req='true'/><output desc='Returns 1 if character_expression starts with character_prefix; otherwise, 0.' xs:type='int'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            // Exactly two arguments are required.
            if (args.Length != 2) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Two parameters are required.", new object[0]);
            }
            // The formatter takes the text separately. Its array holds the prefix, then "1" and
            // "0", which Info documents as the results for a match and for no match, so the order
            // must stay as built here.
            string[] formatterArgs = new string[3];
            formatterArgs[0] = args[1];
            formatterArgs[1] = "1";
            formatterArgs[2] = "0";
            return startsWithFormatter.Evaluate(args[0], formatterArgs);
        }
    }
}
