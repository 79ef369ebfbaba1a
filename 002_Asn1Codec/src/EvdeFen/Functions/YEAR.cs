/*
 * Single-argument function returning FlexDate.GetDayOfYearValue of its converted argument; a null
 * argument uses a default-constructed FlexDate.
 */
using System;


namespace EvdeFen.Functions
{
    public class YEAR : DbFunction
    {
        public YEAR() : base("YEAR", 12, 1, 1)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            var date = Converter.GetValueAsMIRORELDateTime(parameters[0], new Asn1Codec.FlexDate());
            return date.GetDayOfYearValue();
        }
    }
}
