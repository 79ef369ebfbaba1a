/*
 * Parses the attribute value as a date, with an optional input format from the first parameter and
 * the current time as ParseConfigValue's default. It returns the year as a string. Parsing
 * failures are rethrown as a NamedException carrying the type name.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class YearFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([inputformat])]' desc='Returns the year component of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The year.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string inputFormat;
            DateValue date;
            string result;
            try {
                inputFormat = null;
                // A null or empty parameter array leaves inputFormat null.
                bool skip = parameters == null || !(parameters.Length > 0);
                if (!skip) {
                    inputFormat = parameters[0];
                }
                date = Utilities.ParseConfigValue(value, DateValue.CreateNow(), inputFormat);
                result = Utilities.IntToString(date.Year());
            }
            catch (System.Exception ex) {
                throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
            }
            return result;
        }
    }
}
