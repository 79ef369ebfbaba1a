/*
 * Rounds one non-null numeric argument down and returns it as an int.
 */
using System;
using System.IO;
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class FLOORFunction : NativeFunction
    {
        public FLOORFunction() : base("FLOOR", 11, 1, 1)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            if (args[0] == null)
            {
                throw FunctionResources.Create("Function", FunctionResources.Get(FunctionResources.ParametersNotValidValue));
            }
            double d = Values.GetDouble(args[0], 0d);
            // Math.Floor moves toward negative infinity, so -2.5 becomes -3.0 and then the int -3.
            object b = Values.GetInt((object)Math.Floor(d), 0);
            return b;
        }
    }
}
