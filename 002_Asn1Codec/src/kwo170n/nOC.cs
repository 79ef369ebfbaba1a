/*
 * Builds an EHa date-time from seven arguments read in order as year, month, day, hour, minute,
 * second and millisecond. Each argument goes through nvi.b.T with 0 as its second argument, inside
 * its own try block. If one argument fails, the error names that argument instead of passing on
 * the underlying exception. Only after all seven are read is the EHa constructed and returned.
 */
using System;

namespace kwo170n
{
    public class nOC : nvi
    {
        public nOC()
            : base("DATETIMEFROMPARTS", 6, 7, 7)
        {
        }
        /// <summary>
        /// This method indexes c[0] through c[6] directly, with no length check of its own.
        /// </summary>
        public override object kF(object[] c)
        {
            this.T(c);
            int year;
            int month;
            int day;
            int hour;
            int minute;
            int second;
            int millisecond;
            try
            {
                year = nvi.b.T(c[0], 0);
            }
            catch (Exception)
            {
                // The caught exception is dropped; only the error built by nXj.f, with the
                // category Function and this text, is thrown.
                throw nXj.f("Function", nXj.S("Year is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                month = nvi.b.T(c[1], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Month is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                day = nvi.b.T(c[2], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Day is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                hour = nvi.b.T(c[3], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Hour is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                minute = nvi.b.T(c[4], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Minutes is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                second = nvi.b.T(c[5], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Seconds is not a valid value.", new object[0]), new object[0]);
            }
            try
            {
                millisecond = nvi.b.T(c[6], 0);
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("Milliseconds are not a valid value.", new object[0]), new object[0]);
            }
            // The seven values go to the EHa constructor as they are, with no range check here, so
            // a value such as month 13 is left to that constructor.
            object result = new EHa(year, month, day, hour, minute, second, millisecond);
            return result;
        }
    }
}
