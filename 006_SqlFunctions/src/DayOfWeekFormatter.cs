/*
 * Parses the attribute value as a date and returns its day-of-week index as a string. It shifts
 * the number from DateValue down by one and moves the lowest case to 6. Any failure while parsing
 * or formatting is rethrown as a NamedException carrying the type name.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class DayOfWeekFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([inputformat])]' desc='Returns the day of the week as an integer where Monday is 0 and Sunday is 6.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week as an integer.' /></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string inputFormat;
            DateValue date;
            int dayIndex;
            string result;
            try {
                inputFormat = null;
                // A null or empty parameter array leaves inputFormat null, and ParseConfigValue
                // receives it unchanged along with the current time as its default.
                bool skip = parameters == null || !(parameters.Length > 0);
                if (!skip) {
                    inputFormat = parameters[0];
                }
                date = Utilities.ParseConfigValue(value, DateValue.CreateNow(), inputFormat);
                // Example: a DayOfWeekNumber of 3 gives 2, while 0 gives -1 and is then replaced
                // by 6.
                dayIndex = date.DayOfWeekNumber() - 1;
                skip = dayIndex >= 0;
                if (!skip) {
                    dayIndex = 6;
                }
                result = Utilities.IntToString(dayIndex);
            }
            catch (System.Exception ex) {
                throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
            }
            return result;
        }
    }
}
