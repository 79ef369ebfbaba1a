/*
 * Unescapes XML entities in the attribute value via Utilities.UnescapeXml, and returns an empty
 * string for null or empty input.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class XmlDecodeFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title = '[rss:attr | xmldecode()]' desc='Converts the attribute value to a XML decoded string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The result of XML decoding.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result;
            // Null and empty input both return "" without calling UnescapeXml, so null never
            // reaches it; parameters are ignored.
            bool hasValue = !Utilities.IsNullOrEmpty(value);
            if (!hasValue) {
                result = "";
            } else {
                result = Utilities.UnescapeXml(value);
            }
            return result;
        }
    }
}
