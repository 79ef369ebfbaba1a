/*
 * Maps a month number in the attribute value to its English name, and returns the value unchanged
 * when the number falls outside 1 to 12.
 */
namespace SqlFunctions {
using System.Data.CData.MySQL;
    using System.Transactions;

    internal class MonthNameFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><output desc='The name of the month.' /></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string[] monthNames = new string[] {
                "January", "February", "March", "April", "May", "June",
                "July", "August", "September", "October", "November", "December"
            };
            // Shifts the number to a zero-based index, with 1 passed as ParseInt's fallback.
            // Example: "3" gives index 2, "March", while "13" gives 12 and is returned as "13".
            int monthIndex = Utilities.ParseInt(value, 1) - 1;
            string result;
            if (monthIndex >= 0 && monthIndex < monthNames.Length) {
                result = monthNames[monthIndex];
            } else {
                result = value;
            }
            return result;
        }
    }
}
