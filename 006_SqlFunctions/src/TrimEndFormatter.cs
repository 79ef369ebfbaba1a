/*
 * Removes trailing white space from the attribute value through Utilities.TrimTrailing, and
 * ignores every parameter.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class TrimEndFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Trims trailing white space from an attribute.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The trimmed string.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            // Leading white space is kept, so "  a  " becomes "  a".
            string result = Utilities.TrimTrailing(value);
            return result;
        }
    }
}
