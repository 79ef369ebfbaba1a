/*
 * Returns the base-10 logarithm of the argument as a boxed double; a null argument raises a
 * function exception.
 */
using System;
using System.Net.Sockets;



namespace EvdeFen.Functions
{
    public class LOG10 : DbFunction
    {
        public LOG10() : base("LOG10", Types.Double, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            if (parameters[0] == null)
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));

            double TargetValue = Converter.GetValueAsDouble(parameters[0], 1);

            // Math.Log10(1000) is 3; negative input gives NaN and 0 gives negative infinity.
            object result = System.Math.Log10(TargetValue);

            return result;
        }
    }
}
