/*
 * Lowercases the attribute value, and switches to the invariant culture only when the current
 * culture is tr-TR.
 */
namespace SqlFunctions {
    #region using

        using System;
        using System.Data.CData.MySQL;
        using System.Globalization;
		using System.Transactions;

    #endregion 
    
    internal class ToLowerFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | tolower()]' desc='Returns the string represented by the attribute value with all characters converted to lowercase.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A lowercase version of the attribute value.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string result;
            // The current culture is compared with a freshly built tr-TR culture. Under that
            // culture a culture-sensitive ToLower maps "I" to the dotless ı, so the invariant
            // mapping is used there and "I" becomes "i".
            bool notTurkish = !System.Globalization.CultureInfo.CurrentCulture.Equals((object)new System.Globalization.CultureInfo("tr-TR"));
            if (!notTurkish) {
                result = value.ToLowerInvariant();
            } else {
                result = value.ToLower();
            }
            return result;
        }
    }
}
