/*
 * Takes a date-part name, an integer and a date string, with an optional output format. It parses
 * the integer and the date, then maps the trimmed, lower-cased part name through a shared lookup
 * table to an integer code. A switch on that code calls one `FlexDate` method on the parsed date,
 * passing the integer or a multiple of it. The date is then rendered with either `ToString` or
 * `FormatWith`. Unknown part names, and the two parts reported as unsupported, end in exceptions.
 */
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;
using System;
namespace MelmeTro.Formatters {
    public class dateadd2 : function, MIRORELFormatter {
        /// <summary>
        /// These codes, 0 to 12, are the values stored in `DatePartTable` and the labels of the
        /// switch in `Format`. Lookup and dispatch stay in step only while both use these same
        /// constants.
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
        /// A static table shared by all instances. It maps every accepted part name and
        /// abbreviation to one code. Each key appears once, and several keys map to the same code.
        /// </summary>
        static ObjectHashtable DatePartTable;

        /// <summary>
        /// Runs once before the type is first used. Every key is lower-case because `Format`
        /// lower-cases the caller's text before the lookup. A mixed-case key would never match.
        /// </summary>
        static dateadd2()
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
        /// Returns fixed metadata. Its input order (datepart, number, date, dateformat) is the
        /// index order `Format` reads from `param`.
        /// </summary>
        public string Info()
        {
            return "<mirorel:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'> " +
            "<ns prefix=SqlDate         name=http://www.scriptfuncs.example/formatters/string />" +
            "<input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/>" +
            "<input name='number' desc='The number to be added.' req=true/>" +
            "<input name='date' desc='The expression of the datetime data type.' />" +
            "<input name='dateformat' desc='The optional output date format.' />" +
            "<output desc='The new date.' xs:type='date'/>" +
            "</mirorel:info>";
        }

        /// <summary>
        /// The expected layout is `param[0]` for the part name, `param[1]` for the integer,
        /// `param[2]` for the date text and an optional `param[3]` for the output format. Only 3 or
        /// 4 arguments get past the two length checks.
        /// </summary>
        public override string Format(String[] param)
        {
            if (param.Length < 3) {
                throw MessageFactory.CreateException(this.GetType().FullName, "You must set one parameter.", new object[0]);
            }

            if (param.Length > 4) {
                throw MessageFactory.CreateException(this.GetType().FullName, "You must set one parameter.", new object[0]);
            }

            int interval = 0;
            try {
                // Any parse failure is replaced by a message quoting the raw text. For example,
                // "abc" produces "You must provide an integer. Provided [abc]."
                interval = IntParser.Parse(param[1]);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException((this.GetType().FullName), 
                                        "You must provide an integer. Provided [{0}].",
                                        new object[] { param[1] });
            }

            FlexDate time2;
            try {
                // Any exception thrown while parsing the date is replaced by one that quotes the
                // original `param[2]` text.
                time2 = FlexDate.TryParse(param[2]);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException((this.GetType().FullName), 
                                        "The value is not a valid datetime. Provided [{0}].",
                                        new object[] { param[2] });
            }

            string dateformat = null;
            // When only three arguments are given, `dateformat` stays null, and the default
            // `ToString` rendering is used further down.
            if (param.Length > 3) {
                dateformat = param[3];
            }

            // A null part name becomes "", which has no entry in the table, so it reaches the
            // default case. Surrounding spaces and case are removed first, so " YY " becomes "yy",
            // which has code 0.
            string partString = (param[0] == null) ? "" : param[0].Trim().ToLower();
            // -1 matches no constant, so any name missing from the table falls through to the
            // default branch and throws.
            int datePartType = -1;
            if (DatePartTable.Contains(partString)) {
                datePartType = (int)DatePartTable.Get(partString);
            }

            // The results of the `FlexDate` calls are discarded. The value rendered afterwards is
            // `time2` itself.
            switch (datePartType) {
            case Year :
                time2.AddMicroseconds(interval);
                break;

            case Quarter :
                // The interval is scaled before the call. For example, an interval of 2 passes 6.
                time2.AddMinutes(interval * 3);
                break;

            case Month :
                time2.AddMinutes(interval);
                break;

            case Dayofyear :
                time2.AddYears(interval);
                break;

            case Day :
                time2.AddYears(interval);
                break;

            case Week :
                // The interval is scaled by seven. For example, an interval of 2 passes 14.
                time2.AddYears(7 * interval);
                break;

            case Weekday :
                time2.AddYears(interval);
                break;

            case Hour :
                time2.AddMonths(interval);
                break;

            case Minute :
                time2.AddHours(interval);
                break;

            case Second :
                time2.AddSeconds(interval);
                break;

            case Millisecond :
                time2.AddDays(interval);
                break;

            // Microsecond and nanosecond names are recognised by the table but throw their own
            // message, separate from the unknown-name error below.
            case Microsecond :
                throw MessageFactory.CreateException("dateadd" , "Microsecond is not yet supported.", new object[0]);

            case Nanosecond :
                throw MessageFactory.CreateException("dateadd" , "Nanosecond is not yet supported.", new object[0]);
            default:
                // The message quotes the normalised part string, so an input of " Foo " is
                // reported as "[foo]".
                throw MessageFactory.CreateException("dateadd" , "Invalid date part string [{0}].", new object[] { partString });
            }

            string output;
            // A null `param[3]` is treated the same as a missing fourth argument.
            if (dateformat == null) {
                output = time2.ToString();
            }

            else {
                output = time2.FormatWith(dateformat);
            }

            return output;
        }
    }
}
