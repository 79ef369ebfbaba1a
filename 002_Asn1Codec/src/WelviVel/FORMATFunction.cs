/*
 * Formats a value with a format string and an optional culture. A string is first tried as a date,
 * using the culture when one is given, and a DateValue is formatted directly. Anything else,
 * including a string whose date parse throws, is tried as a decimal, and an unparsable value comes
 * back unchanged. Null input returns null.
 */
using System;
using System.Text;
using System.Globalization;
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class FORMATFunction : NativeFunction
    {
        public FORMATFunction() : base("FORMAT", 16, 2, 3)
        { }

        public override object Evaluate(object[] args)
        {
            decimal l;
            Validate(args);
            object target = args[0];
            if (target == null)
            {
                return null;
            }
            else
            {
                string format = null, culture = null;
                // get the culture and the format
                if (args.Length > 2)
                {
                    format = Values.GetString(args[1], null);
                    culture = Values.GetString(args[2], null);
                }
                else
                {
                    format = Values.GetString(args[1], null);
                }
                if (target is System.String)
                {
                    try
                    {
                        DateValue time;
                        if (culture as System.String != null)
                        {
                            time = DateValue.Parse((System.String)target, culture);
                        }
                        else
                        {
                            time = DateValue.Parse((System.String)target);
                        }
                        return time.ToString((System.String)format);
                    }
                    catch (Exception e)
                    {
                    }
                }
                else if (target is DateValue)
                {
                    return ((DateValue)target).ToString((System.String)format);
                }
                // The culture only affects date parsing; this parse uses NumberStyles.Any with a
                // null provider, meaning the current culture, so under a culture with a '.'
                // decimal point "12.5" with format "0.00" gives "12.50" once the date attempt has
                // failed.
                if (decimal.TryParse(target.ToString(), System.Globalization.NumberStyles.Any, (IFormatProvider)null, out l))
                {
                    return l.ToString((System.String)format);
                }
                else
                {
                    return target;
                }
            }
        }
    }
}
