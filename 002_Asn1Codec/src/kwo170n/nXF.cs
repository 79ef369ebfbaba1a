/*
 * Serves EOMONTH. It checks and parses a start date and reads an optional month count that
 * defaults to 0. It then calls the date's a method with that count plus one. Next it builds a new
 * EHa from the changed date's ys and yP results, with 1 as the third part, calls u(-1) on it and
 * returns it.
 */
using System;

namespace kwo170n
{
    public class nXF : nvi
    {
        public nXF()
            : base("EOMONTH", 5, 1, 2)
        {
        }
        public override object kF(object[] c)
        {
            this.T(c);
            string startText;
            object monthsText;
            int monthsToAdd;
            object startDate;
            object lastDay;
            // A null first argument and an empty start text both fail, with different messages; an
            // exception while parsing also gets the start_date message.
            if (c[0] == null)
            {
                throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
            }
            startText = nvi.b.w(c[0], null);
            monthsText = "";
            if (c.Length > 1)
            {
                monthsText = nvi.b.w(c[1], null);
            }
            monthsToAdd = 0;
            if (!(startText != null && startText.Length > 0))
            {
                throw nXj.f("Function", nXj.S("The value for start_date is not a valid date.", new object[0]), new object[0]);
            }
            try
            {
                startDate = nvi.b.C(startText, new EHa(0L));
            }
            catch (Exception)
            {
                throw nXj.f("Function", nXj.S("The value for start_date is not a valid date.", new object[0]), new object[0]);
            }
            if (!((string)monthsText == null || !(((string)monthsText).Length > 0)))
            {
                try
                {
                    monthsToAdd = nvi.b.T(((string)monthsText), 0);
                }
                catch (Exception)
                {
                    throw nXj.f("Function", nXj.S("The value for month_to_add must be an integer.", new object[0]), new object[0]);
                }
            }
            ((EHa)startDate).a(monthsToAdd + 1);
            lastDay = new EHa(((EHa)startDate).ys(), ((EHa)startDate).yP(), 1);
            ((EHa)lastDay).u(-1);
            return (EHa)lastDay;
        }
    }
}
