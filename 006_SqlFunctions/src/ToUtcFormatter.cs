/*
 * Parses the attribute value as a date and formats it through FormatWithFlag with the flag set to
 * true. The optional output format comes from the first parameter and the optional input format
 * from the second. Any exception from parsing or formatting is rethrown as a NamedException with
 * the type name.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class ToUtcFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The date converted to UTC and formatted as specified.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string inputFormat, outputFormat;
            DateValue date;
            string result;
            try {
                inputFormat = null;
                outputFormat = null;
                // With one parameter only the output format is set, and with two or more both are
                // set. A null array leaves both null.
                bool skip = parameters == null;
                if (!skip) {
                    skip = parameters.Length <= 0;
                    if (!skip) {
                        outputFormat = parameters[0];
                    }
                    skip = parameters.Length <= 1;
                    if (!skip) {
                        inputFormat = parameters[1];
                    }
                    // A null or empty output format is replaced by the input format. So ("",
                    // "dd/MM/yyyy") both parses and formats with "dd/MM/yyyy".
                    skip = !Utilities.IsNullOrEmpty(outputFormat);
                    if (!skip) {
                        outputFormat = inputFormat;
                    }
                }
                // The current time is given to ParseConfigValue as its default.
                date = Utilities.ParseConfigValue(value, DateValue.CreateNow(), inputFormat);
                result = date.FormatWithFlag(outputFormat, true);
            }
            catch (System.Exception ex) {
                throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
            }
            return result;
        }
    }
}
