/*
 * Returns day 1 of the date's month after an optional month offset, with the current time as the
 * fallback date.
 */
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class FDMONTHFunction : NativeFunction
    {
        public FDMONTHFunction() : base("FDMONTH", 6, 1, 2)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            DateValue date = (DateValue)Values.GetDateTime(args[0], DateValue.Now());
            if (args.Length >= 2)
            {
                int d = Values.GetInt(args[1], 0);
                // add to the month.
                date.AddMonths(d);
            }
            // Month 3, day 15 with offset -1 becomes month 2, and then day 1 of month 2.
            DateValue dateTime = new DateValue(date.GetYear(), date.GetMonth(), 1);
            return dateTime;
        }
    }
}
