/*
 * Returns the first day of the date's week, optionally shifted by whole weeks.
 */
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class FDWEEKFunction : NativeFunction
    {
        public FDWEEKFunction() : base("FDWEEK", 6, 1, 2)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            object date = Values.GetDateTime(args[0], DateValue.Now());
            ((DateValue) date).AddDays(-((DateValue) date).GetDayOfWeek());
            if (args.Length >= 2)
            {
                int d = Values.GetInt(args[1], 0);
                // add 7 days for each week.
                ((DateValue) date).AddDays(7 * d);
            }
            DateValue dateTime = new DateValue(((DateValue)date).GetYear(),
                    ((DateValue)date).GetMonth(), ((DateValue)date).GetDay());
            return dateTime;
        }
    }
}
