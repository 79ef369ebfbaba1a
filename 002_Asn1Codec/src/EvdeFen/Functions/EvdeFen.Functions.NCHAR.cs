/*
 * Returns a one-character string for a numeric code between 0 and 65535.
 */
using System;
using System.Net.Sockets;



namespace EvdeFen.Functions
{
    public class NCHAR : DbFunction
    {
        public NCHAR() : base("NCHAR", Types.String, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            object result;
            if (parameters[0] == null)
            {
                // A null argument gives a string holding the single character U+0000, not null.
                result = "" + '\0';                
            }
            else
            {
                // Values outside 0 to 65535 give null; 65 gives "A".
                int convValue = Converter.GetValueAsInt(parameters[0], -1);
                // Unicode code point : 0~65535
                // C# char : 16 bit Unicode character
                if (convValue < 0 || convValue > 65535)
                    result = null; // error
                else 
                    result = "" + (char)convValue;
            }

            return result;
        }
    }
}
