/*
 * URL-decodes the attribute value with HttpUtility.UrlDecode, so "%20" and "+" both become spaces;
 * parameters are ignored.
 */
namespace SqlFunctions {
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class UrlDecodeFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><output desc='The result of URL decoding.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result = System.Web.HttpUtility.UrlDecode(value);
            return result;
        }
    }
}
