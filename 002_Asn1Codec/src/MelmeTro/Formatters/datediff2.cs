/*
 * Takes a date-part name and two date strings and returns, as a string, an integer that
 * `FlexDate.DiffInterval` computes between them. Both dates are parsed first, each with its own
 * error message. The part name is then trimmed, lower-cased and mapped to an integer code through
 * a shared static table. A switch passes a selector from 0 to 4 to `DiffInterval` for five of the
 * parts. Every other recognised part throws "not yet supported", and an unrecognised name throws
 * an invalid-part error.
 */
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;
using System;
namespace MelmeTro.Formatters {
    public class datediff2 : function, MIRORELFormatter {
        /// <summary>
        /// The codes 0 to 12 are both the table values and the switch labels in `Format`, so they
        /// must stay identical in both places.
        /// </summary>
        private const int Year = 0;

        private const int Quarter = 1;

        private const int Month = 2;

        private const int Dayofyear = 3;

        private const int Day = 4;

        private const int Week = 5;

        private const int Weekday = 6;

        private const int Hour = 7;

        private const int Minute = 8;

        private const int Second = 9;

        private const int Millisecond = 10;

        private const int Microsecond = 11;

        private const int Nanosecond = 12;

        /// <summary>
        /// A shared static lookup from each accepted lower-case name or abbreviation to its code.
        /// It is filled once and only read afterwards.
        /// </summary>
        static ObjectHashtable DatePartTable;

        /// <summary>
        /// Runs once before first use. All keys are lower-case to match the normalisation applied
        /// in `Format`, so "DD" and "dd" both resolve to code 4.
        /// </summary>
        static datediff2()
        {
            DatePartTable = new ObjectHashtable();
            DatePartTable.Put("year", Year);
            DatePartTable.Put("yy", Year);
            DatePartTable.Put("yyyy", Year);
            DatePartTable.Put("quarter", Quarter);
            DatePartTable.Put("qq", Quarter);
            DatePartTable.Put("q", Quarter);
            DatePartTable.Put("month", Month);
            DatePartTable.Put("mm", Month);
            DatePartTable.Put("m", Month);
            DatePartTable.Put("dayofyear", Dayofyear);
            DatePartTable.Put("dy", Dayofyear);
            DatePartTable.Put("y", Dayofyear);
            DatePartTable.Put("day", Day);
            DatePartTable.Put("dd", Day);
            DatePartTable.Put("d", Day);
            DatePartTable.Put("week", Week);
            DatePartTable.Put("wk", Week);
            DatePartTable.Put("ww", Week);
            DatePartTable.Put("weekday", Weekday);
            DatePartTable.Put("dw", Weekday);
            DatePartTable.Put("hour", Hour);
            DatePartTable.Put("hh", Hour);
            DatePartTable.Put("minute", Minute);
            DatePartTable.Put("mi", Minute);
            DatePartTable.Put("n", Minute);
            DatePartTable.Put("second", Second);
            DatePartTable.Put("ss", Second);
            DatePartTable.Put("s", Second);
            DatePartTable.Put("millisecond", Millisecond);
            DatePartTable.Put("ms", Millisecond);
            DatePartTable.Put("microsecond", Microsecond);
            DatePartTable.Put("mcs", Microsecond);
            DatePartTable.Put("nanosecond", Nanosecond);
            DatePartTable.Put("ns", Nanosecond);
        }

        /// <summary>
        /// Returns fixed metadata. Its inputs are listed in the index order `Format` reads: part,
        /// start date, end date.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.'> " +
            "<ns prefix=SqlDate         name=http://www.scriptfuncs.example/formatters/string />" +
            "<input name='datepart' desc='The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/>" +
            "<input name='startdate' desc='The datetime expression of the start date.' req=true/>" +
            "<input name='enddate' desc='The datetime expression of the end date.' req=true/>" +
            "<output desc='The difference (integer).' xs:type='int'/>" +
            "</mirorel:info>";
        }

        /// <summary>
        /// Exactly three arguments are required, with no optional fourth.
        /// </summary>
        public override string Format(String[] param)
        {
            if (param.Length != 3) {
                throw MessageFactory.CreateException(this.GetType().FullName, "You must set three parameters.", new object[0]);
            }

            string dateString1 = param[1];
            FlexDate time1;
            try {
                // Any parse failure of the start date is rethrown with the original `param[1]`
                // text quoted in the message.
                time1 = FlexDate.TryParse(dateString1);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException((this.GetType().FullName), 
                                        "The value is not a valid datetime. Provided [{0}].",
                                        new object[] { param[1] });
            }

            string dateString2 = param[2];
            FlexDate time2;
            try {
                // The end date is parsed the same way. A failure here quotes `param[2]`, so the
                // message shows which of the two dates was bad.
                time2 = FlexDate.TryParse(dateString2);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException((this.GetType().FullName), 
                                        "The value is not a valid datetime. Provided [{0}].",
                                        new object[] { param[2] });
            }

            // A null part name becomes "", which is absent from the table and therefore ends in
            // the default error.
            string partString = (param[0] == null) ? "" : param[0].Trim().ToLower();
            int datePartType = -1;
            if (DatePartTable.Contains(partString)) {
                datePartType = (int)DatePartTable.Get(partString);
            }

            string output;
            // Only the Day, Hour, Minute, Second and Millisecond codes assign `output`. Each calls
            // `DiffInterval` on the end date with the start date as its argument, passing
            // selectors 0, 1, 2, 3 and 4 in that order. For example, "HH" normalises to "hh",
            // which has code 7, which passes selector 1.
            switch (datePartType) {
            case Year:
                throw MessageFactory.CreateException("datediff" , "Year is not yet supported.", new object[0]);

            case Quarter:
                throw MessageFactory.CreateException("datediff" , "Quarter is not yet supported.", new object[0]);

            case Month:
                throw MessageFactory.CreateException("datediff" , "Month is not yet supported.", new object[0]);

            case Dayofyear:
                throw MessageFactory.CreateException("datediff" , "Dayofyear is not yet supported.", new object[0]);

            case Day:
                // Concatenating with "" turns the returned number into its string form.
                output = "" + time2.DiffInterval(time1, 0);
                break;

            case Week:
                throw MessageFactory.CreateException("datediff" , "Week is not yet supported.", new object[0]);

            case Weekday:
                throw MessageFactory.CreateException("datediff" , "Weekday is not yet supported.", new object[0]);

            case Hour:
                output = "" + time2.DiffInterval(time1, 1);
                break;

            case Minute:
                output = "" + time2.DiffInterval(time1, 2);
                break;

            case Second:
                output = "" + time2.DiffInterval(time1, 3);
                break;

            case Millisecond:
                output = "" + time2.DiffInterval(time1, 4);
                break;

            case Microsecond:
                throw MessageFactory.CreateException("datediff" , "Microsecond is not yet supported.", new object[0]);

            case Nanosecond:
                throw MessageFactory.CreateException("datediff" , "Nanosecond is not yet supported.", new object[0]);
            // The unknown-name branch labels its exception "DataException" instead of the function
            // name used by the other branches. The message quotes the normalised part string.
            default:
                throw MessageFactory.CreateException("DataException" , "Invalid date part string [{0}].", new object[] { partString });
            }

            return output;
        }
    }
}
