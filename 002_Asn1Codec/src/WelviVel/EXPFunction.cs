/*
 * Computes e raised to one argument and throws on a null argument.
 */
using System;
using System.IO;
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class EXPFunction : NativeFunction
    {
        public EXPFunction() : base("EXP", 8, 1, 1)
        { }

        public override object Evaluate(object[] args)
        {
            Validate(args);
            if (args[0] == null)
            {
                throw FunctionResources.Create("Function", FunctionResources.Get(FunctionResources.ParametersNotValidValue));
            }
            // The argument is narrowed to float and then widened by Math.Pow, so EXP(1) returns
            // about 2.718, while large doubles lose precision first.
            float num = Values.GetFloat(args[0], 1f);
            return Math.Pow(Math.E, num);
        }
    }
}
