/*
 * Returns the hour part of one date argument, with a freshly constructed DateValue as the
 * conversion fallback.
 */
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class HOURFunction : NativeFunction
    {
        public HOURFunction() : base("HOUR", 12, 1, 1)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            object date = Values.GetDateTime(args[0], new DateValue());
            object hour = ((DateValue)date).GetHours();
            return hour;
        }
    }
}
