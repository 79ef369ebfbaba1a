/*
 * Single-argument function returning FlexDate.GetWeekOfYear2 of its converted argument; a null
 * argument uses a default-constructed FlexDate.
 */
using System;


namespace EvdeFen.Functions
{
    public class WEEK : DbFunction
    {
        public WEEK() : base("WEEK", 12, 1, 1)
        {
        }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            var date = Converter.GetValueAsMIRORELDateTime(parameters[0], new Asn1Codec.FlexDate());
            return date.GetWeekOfYear2();
        }
    }
}
