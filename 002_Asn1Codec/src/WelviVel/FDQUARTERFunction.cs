/*
 * Returns day 1 of the quarter containing the date, optionally shifted by whole quarters.
 */
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class FDQUARTERFunction : NativeFunction
    {
        public FDQUARTERFunction() : base("FDQUARTER", 6, 1, 2)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            object    date = Values.GetDateTime(args[0], DateValue.Now());
            if (args.Length >= 2)
            {
                int d = Values.GetInt(args[1], 0);
                // The current quarter is calculated, 3 months for each back period.
                ((DateValue)date).AddMonths(d * 3);
            }
            ((DateValue)date).AddMonths(-1 * (((DateValue)date).GetMonth() - 1) 
                % 3);
            // AddMonths was just called with (-(month - 1)) % 3: month 5 gives -4 % 3 = -1,
            // landing on month 4, and month 12 gives -2, landing on month 10.
            DateValue dateTime = new DateValue(((DateValue)date).GetYear(), ((DateValue)date).GetMonth(), 1);
            return dateTime;
        }
    }
}
