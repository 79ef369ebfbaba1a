/*
 * Cuts the attribute value down to at most the number of characters given by the first parameter.
 * An empty parameter array throws a NamedException.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class TruncateFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The number of characters in the resulting string.' required='true' /><output desc='The truncated string.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            int count;
            string result;
            bool check = parameters.Length >= 1;
            if (!check) {
                throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
            }
            // ParseInt receives 1 as its fallback. A negative count, or a value no longer than
            // count, leaves the value untouched. Example: count 3 turns "abcdef" into "abc", while
            // count -2 returns "abcdef".
            count = Utilities.ParseInt(parameters[0], 1);
            check = count < 0 || !(value.Length > count);
            if (!check) {
                value = StringUtil.Substring(value, 0, count);
            }
            result = value;
            return result;
        }
    }
}
