/*
 * Uppercases the attribute value, using the invariant culture when the current culture is tr-TR
 * and the current culture's rules otherwise.
 */
namespace MelmeTro.Formatters {
using System;
using SqlFunctions;
using System.Data.CData.MySQL;
using System.Globalization;
    using System.Transactions;

    internal class toupper : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | toupper()]' desc='Returns the string represented by the attribute value with all characters converted to uppercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='An uppercase version of the attribute value.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result;
            // Under tr-TR a culture-sensitive ToUpper maps "i" to the dotted İ, so the invariant
            // mapping is used there and "i" becomes "I".
            bool notTurkish = !System.Globalization.CultureInfo.CurrentCulture.Equals((object)new System.Globalization.CultureInfo("tr-TR"));
            if (!notTurkish) {
                result = value.ToUpperInvariant();
            } else {
                result = value.ToUpper();
            }
            return result;
        }
    }
}
