/*
 * Parses a year, a month and a day from three string arguments, builds a `FlexDate` from them and
 * returns that date's short date string. Each number is parsed in its own try block, so a failure
 * reports which field was bad. No range checks are made here; the three integers go straight to
 * the `FlexDate` constructor.
 */
using EvdeFen.Sql;
using MelmeTro;
using Asn1Codec;
using System;
namespace MelmeTro.Formatters {
    public class datefromparts : function, MIRORELFormatter {
        public string Info()
        {
            // Returns fixed metadata. Its inputs are listed in the index order year, month, day,
            // which is the order `Format` reads.
            return "<mirorel:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified year, month, and day.'> " +
            "<ns prefix=SqlDate         name=http://www.scriptfuncs.example/formatters/string />" +
            "<input name='year' desc='The integer expression specifying the year.' req='true'/>" +
            "<input name='month' desc='The integer expression specifying the month.' req='true'/>" +
            "<input name='day' desc='The integer expression specifying the day.' req='true'/>" +
            "<output desc='The datetime expression for the specified year, month, and day.' xs:type='datetime'/>" +
            "</mirorel:info>";
        }

        public override string Format(String[] param)
        {
            // The length test lets through any count from 1 to 3. Larger counts and an empty array
            // both throw.
            if ((param.Length < 1) || (param.Length > 3)) {
                throw MessageFactory.CreateException(this.GetType().FullName, "You must set three parameters.", new object[0]);
            }

            int year;
            int month;
            int day;
            try {
                // A non-numeric year is reported with a fixed message. The raw text is not echoed
                // back.
                year = IntParser.Parse(param[0]);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException(this.GetType().FullName, "Year is not a valid value.", new object[0]);
            }

            try {
                month = IntParser.Parse(param[1]);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException(this.GetType().FullName, "Month is not a valid value.", new object[0]);
            }

            try {
                day = IntParser.Parse(param[2]);
            }

            catch (Exception e) {
                throw MessageFactory.CreateException(this.GetType().FullName, "Day is not a valid value.", new object[0]);
            }

            // Any month or day value is handed to the constructor unchanged, so validity of
            // combinations such as month 13 depends on `FlexDate`.
            string output = new FlexDate(year, month, day).ToShortDateString();
            return output;
        }
    }
}
