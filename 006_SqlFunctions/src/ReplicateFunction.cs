/*
 * Implements REPLICATE by parsing a repeat count and appending the string that many times into a
 * TextBuilder. RoundFunction also calls Evaluate directly to build the run of zeros in its number
 * format.
 */
namespace SqlFunctions {
    using System;

    internal class ReplicateFunction : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'><ns prefix=SqlString         name=http://www.sqlfunctions.example/formatters/string /><input name='string_expression' desc='The string to replicate.' req='true' /><input name='integer_expression' desc='The repeat count.' req='true' /><output desc='The replicated string.'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            if (args.Length != 2) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set two parameters.", new object[0]);
            }
            // A null string gives an empty string, and this check runs before the count is parsed,
            // so a bad count with null text does not throw.
            if (args[0] == null) {
                return "";
            }
            int count;
            // Any parse failure, including null or non-numeric text, becomes the function's own
            // error.
            try {
                count = int.Parse(args[1]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException("replicate", "You must provide a positive number for the repeat count.", new object[0]);
            }
            // Zero or negative counts return null rather than an empty string.
            if (count < 1) {
                return null;
            }
            TextBuilder builder = new TextBuilder();
            string text = args[0];
            // For example ("ab", "3") appends three times and returns ababab.
            while (count > 0) {
                builder.Append(text);
                count--;
            }
            return builder.ToString();
        }
    }
}
