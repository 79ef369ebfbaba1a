/*
 * Returns the length of the argument's string form in UTF-16 code units.
 */
using System;
using System.Net.Sockets;

using MelmeTro;


namespace EvdeFen.Functions
{
    public class LEN : DbFunction
    {
        public LEN() : base("LEN", Types.Int, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            string target = Converter.GetValueAsString(parameters[0], null);

            object result;
            // Null and empty text both give 0, so the result does not tell them apart.
            if (string.IsNullOrEmpty(target))
                result = 0;
            else
                result = target.Length;

            return result;
        }
    }
}
