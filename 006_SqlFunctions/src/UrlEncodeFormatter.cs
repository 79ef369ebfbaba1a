/*
 * Returns the attribute value passed through Utilities.EscapeSingleQuote; parameters are ignored.
 */
namespace SqlFunctions {
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class UrlEncodeFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | urlencode()]' desc='Converts the attribute value to a URL encoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL encoding.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result = Utilities.EscapeSingleQuote(value);
            return result;
        }
    }
}
