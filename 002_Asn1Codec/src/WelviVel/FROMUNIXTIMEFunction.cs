/*
 * Turns a Unix timestamp into a DateValue by adding it as milliseconds to the UTC epoch; the value
 * is read as seconds unless a second argument converts to false.
 */
using System;
using System.IO;
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class FROMUNIXTIMEFunction : NativeFunction
    {
        public FROMUNIXTIMEFunction() : base("FROM_UNIXTIME", 6, 1, 2)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            // Unixtimestamp is second
            long unixtimestamp = Values.GetLong(args[0], -1L);
            bool isSeconds = true;
            if (args.Length > 1)
            {
                isSeconds = Values.GetBoolean(args[1], true);
            }
            if (isSeconds)
            {
                // 86400 seconds becomes 86,400,000 ms, one day after the epoch.
                unixtimestamp *= 1000;
            }

            DateValue result = GetDateFromUnixTimestamp(unixtimestamp);
            return (DateValue)result;
        }

        private DateValue GetDateFromUnixTimestamp(long unixtimestamp)
        {
            try
            {
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                return new DateValue(epoch.AddMilliseconds(unixtimestamp));
            }
            catch (Exception e)
            {
                // An out-of-range result from AddMilliseconds surfaces as the function exception
                // carrying its message.
                throw FunctionResources.Create("Function", e.Message);
            }
        }
    }
}
