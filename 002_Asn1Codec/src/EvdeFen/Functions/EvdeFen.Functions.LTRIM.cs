/*
 * Removes leading space characters from the argument's string form.
 */
using System;
using System.Net.Sockets;

using MelmeTro;

namespace EvdeFen.Functions
{
    public partial class LTRIM : DbFunction
    {
        public LTRIM() : base("LTRIM", Types.String, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            // Only ' ' is trimmed, so a leading tab or other white space stays in place.
            object  result = Converter.GetValueAsString(parameters[0], null).TrimStart(' ');
            return result;
        }
    }
}
