/*
 * Negates a boxed short, int, long, double, float or decimal by subtracting it from zero. A null
 * argument or any other type raises a function exception.
 */
using System;
using System.Linq;
using System.Net.Sockets;



namespace EvdeFen.Functions
{
    public class NEGATE : DbFunction
    {
        public NEGATE() : base("NEGATE", Types.Any, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            if (parameters[0] == null)
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));

            object result;
            // The type tests run in order and match only the exact boxed type, so a byte or a
            // numeric string falls through to the error.
            if (parameters[0] is short)
            {
                short value = (short)parameters[0];
                // C# promotes short arithmetic to int, so a short input comes back as a boxed int:
                // short 5 gives int -5.
                result = (0 - value);
            }
            else if (parameters[0] is int)
            {
                int value = (int)parameters[0];
                result = (0 - value);
            }
            else if (parameters[0] is long)
            {
                long value = (long)parameters[0];
                result = 0 - value;               
            }
            else if (parameters[0] is double)
            {
                double value = (double)parameters[0];
                result = (0 - value);
            }
            else if (parameters[0] is float)
            {
                float value = (float)parameters[0];
                // The result stays a float because 0 is converted to float in the subtraction.
                result = (0 - value);
            }
            else if (parameters[0] is decimal)
            {
                decimal value = (decimal)parameters[0];
                decimal zero = new decimal(0);
                // decimal.Subtract keeps the result a decimal, so 2.50m gives -2.50m.
                result = decimal.Subtract(zero, value);
            }
            else
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Invalid dataTypes for Function NEGATE."));

            }
            return result;
        }
    }
}
