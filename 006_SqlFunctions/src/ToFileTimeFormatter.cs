/*
 * Parses the attribute value as a date, with an optional input format taken from the first
 * parameter, and writes it using DateValue's "file" format. Parsing and formatting failures are
 * rethrown as a NamedException with the type name.
 */
namespace SqlFunctions {
    #region using

        using System;
        using System.Data.CData.MySQL;
		using System.Transactions;

    #endregion 
    
    internal class ToFileTimeFormatter : FormatterBase, RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | tofiletime([inputformat])]' desc='Converts a valid datetime to a valid file time value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The datetime string converted to a valid file-time string.'/></mirorel:info>";
            return description;
        }
        public override string Format(string value, string[] parameters) {
            string inputFormat;
            DateValue date;
            string result;
            try {
                inputFormat = null;
                // A null or empty parameter array leaves inputFormat null. The current time is
                // then passed as ParseConfigValue's default.
                bool skip = parameters == null || !(parameters.Length > 0);
                if (!skip) {
                    inputFormat = parameters[0];
                }
                date = Utilities.ParseConfigValue(value, DateValue.CreateNow(), inputFormat);
                result = date.Format("file");
            } catch (System.Exception ex) {
                throw new NamedException(Utilities.GetTypeName(this), Utilities.GetMessage(ex));
            }
            return result;
        }
    }
}
