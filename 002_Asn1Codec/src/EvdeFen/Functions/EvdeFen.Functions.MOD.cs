/*
 * Returns the remainder of dividing the first argument by the second; a null argument raises a
 * function exception.
 */
using System;
using System.Net.Sockets;



namespace EvdeFen.Functions
{
    public class MOD : DbFunction
    {
        public MOD() : base("MOD", Types.Int, 2, 2) { }
        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);
            if (parameters[0] == null || parameters[1] == null)
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));

            object result;

            // Only boxed doubles select floating-point arithmetic; floats, decimals and every
            // other type go through the int branch.
            if (parameters[0] is double || parameters[1] is double)
            {

                double value1 = Converter.GetValueAsDouble(parameters[0], 0);
                double value2 = Converter.GetValueAsDouble(parameters[1], 0);
                // A zero divisor gives NaN here, and 7.5 % 2 gives 1.5.
                result = value1 % value2;

            }
            else
            {
                int value1 = Converter.GetValueAsInt(parameters[0], 0);
                int value2 = Converter.GetValueAsInt(parameters[1], 0);
                // The sign follows the dividend, so -7 % 3 is -1; a zero divisor throws
                // DivideByZeroException.
                result = value1 % value2;

            }
            return result;
        }
    }
}
