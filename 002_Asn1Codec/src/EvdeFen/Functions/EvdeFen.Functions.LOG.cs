/*
 * Returns the natural logarithm of the argument as a boxed double; a null argument raises a
 * function exception.
 */
using System;
using System.Net.Sockets;



namespace EvdeFen.Functions
{
    public class LOG : DbFunction
    {
        public LOG() : base("LOG", Types.Double, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            if (parameters[0] == null)
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));

            double TargetValue = Converter.GetValueAsDouble(parameters[0], 1);
            double Base = System.Math.E; //Current euler's number in .NET

            // Dividing by Math.Log(Math.E), which is 1, leaves the natural log unchanged; Math.Log
            // gives NaN for negative input and negative infinity for 0.
            object result = System.Math.Log(TargetValue) / System.Math.Log(Base);

            return result;
        }
    }
}
