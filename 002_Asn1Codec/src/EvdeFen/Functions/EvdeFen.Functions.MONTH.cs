/*
 * Converts the argument to a FlexDate, passing a newly constructed FlexDate as the converter's
 * second argument, and returns what that date's GetHourValue method gives.
 */
using System;
using System.Net.Sockets;

using Asn1Codec;


namespace EvdeFen.Functions
{
    public class MONTH : DbFunction
    {
        public MONTH() : base("MONTH", Types.Long, 1, 1) { }
        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            object newDate = Converter.GetValueAsMIRORELDateTime(parameters[0], new FlexDate());
            object result = (newDate as FlexDate).GetHourValue();
            return result;
        }
    }
}
