/*
 * Escapes the attribute value for XML via Utilities.EscapeXml with its flag set to true, and
 * returns an empty string for null or empty input.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class XmlEncodeFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | xmlencode()]' desc='Converts the attribute value to a XML encoded string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The result of XML encoding.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result;
            // Null and empty input both return "" without calling EscapeXml, so null never reaches
            // it; parameters are ignored.
            bool hasValue = !Utilities.IsNullOrEmpty(value);
            if (!hasValue) {
                result = "";
            } else {
                result = Utilities.EscapeXml(value, true);
            }
            return result;
        }
    }
}
