/*
 * Lowercases the argument's string form and passes a null argument through as null.
 */
using System;
using System.Net.Sockets;



namespace EvdeFen.Functions
{
    public class LOWER : DbFunction
    {
        public LOWER() : base("LOWER", Types.String, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            object result;
            if (parameters[0] == null)
                result = null;
            else
            {
                string param = Converter.GetValueAsString(parameters[0], "");
                // ToLower with no arguments uses the current culture, so results can differ
                // between culture settings.
                result = param.ToLower();
            }
            return result;
        }
    }
}
