/*
 * Implements SMALLDATETIMEFROMPARTS by parsing five integer parts, building a DateValue with zero
 * seconds, and formatting it as text. Each part is parsed in its own try block so the error names
 * the field that failed.
 */
namespace SqlFunctions {
    using System;

    internal class SmallDateTimeFromPartsFunction2 : FunctionBase, RssFormatterBase {
        public string Info() {
            string info = "<mirorel:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the specified date and time.'><ns prefix=SqlDate         name=http://www.sqlfunctions.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output desc='The datetime value for the specified date and time.' xs:type='datetime'/></mirorel:info>";
            return info;
        }

        public override string Evaluate(string[] args) {
            int year, month, day, hour, minute;
            // The count is checked before any parsing, so a wrong count always gives the parameter
            // error rather than a field error.
            if (args.Length != 5) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "You must set five parameters.", new object[0]);
            }
            // int.Parse throws on null, empty, non-numeric or out-of-range text, and each such
            // case becomes a field-specific error. Parts are checked in order, so the first bad
            // one is the one reported.
            try {
                year = int.Parse(args[0]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Year is not a valid value.", new object[0]);
            }
            try {
                month = int.Parse(args[1]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Month is not a valid value.", new object[0]);
            }
            try {
                day = int.Parse(args[2]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Day is not a valid value.", new object[0]);
            }
            try {
                hour = int.Parse(args[3]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Hour is not a valid value.", new object[0]);
            }
            try {
                minute = int.Parse(args[4]);
            } catch (System.Exception) {
                throw ErrorMessages2.CreateException(Utilities.GetTypeName(this), "Minutes is not a valid value.", new object[0]);
            }
            // Seconds are fixed at 0, so the output always ends in :00. HH gives a 24-hour clock,
            // and range checks on the parts, such as a month of 13, are left to DateValue.
            return new DateValue(year, month, day, hour, minute, 0).Format("yyyy-MM-dd HH:mm:ss");
        }
    }
}
