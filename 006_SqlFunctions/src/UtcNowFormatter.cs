/*
 * Ignores the attribute value and returns the current time formatted through FormatWithFlag with
 * the flag set to true. The first parameter, if present, is the format.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class UtcNowFormatter : ExtendedFormatterBase, RssFormatterBase {
        public string Info() {
            // The usage title is the runtime type name in lowercase.
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this).ToLower() + "([outputformat])]' desc='Returns the current system UTC date and time.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            // A null or empty parameter array passes a null format to FormatWithFlag.
            string result = DateValue.CreateNow().FormatWithFlag((parameters != null && parameters.Length > 0) ? parameters[0] : null, true);
            return result;
        }
    }
}
