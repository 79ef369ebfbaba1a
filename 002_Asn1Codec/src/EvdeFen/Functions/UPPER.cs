/*
 * Single-argument function that returns null for a null argument and otherwise passes the
 * argument's string form through unauth_rst.NormalizeName.
 */
using System;


namespace EvdeFen.Functions
{
    public class UPPER : DbFunction
    {
        public UPPER() : base("UPPER", 16, 1, 1)
        {
        }

        public override Object Evaluate(Object[] parameters)
        {
            CheckParameters(parameters);
            return (parameters[0] == null) ? null : MelmeTro.unauth_rst.NormalizeName<string>(Converter.GetValueAsString(parameters[0], ""), 1017, 943);
        }
    }
}
