/*
 * Passes a source string and one or two search strings to a StringTokenizer's Index method and
 * converts the result to an int, with -1 as the fallback.
 */
using System;
using System.IO;
using System.Text;
using EvdeFen;
using WelviVel;

namespace WelviVel
{
    public class INDEXOFFunction : NativeFunction
    {
        public INDEXOFFunction() : base("INDEXOF", 11, 2, 3)
        { }

        /// <summary>
        /// One tokenizer is shared by every instance and every call.
        /// </summary>
        private static StringTokenizer M_tokenizer = new StringTokenizer();

        public override object Evaluate(object[] args)
        {
            Validate(args);
            if (args[0] == null || args[1] == null)
            {
                throw FunctionResources.Create("Function", FunctionResources.Get(FunctionResources.ParametersNotValidValue));
            }
            Object result;
            if (args.Length == 2)
            {
                result = M_tokenizer.Index(
                    Values.GetString(args[0], null),
                    new string[] { Values.GetString(args[1], null) });
            }
            else
            {
                // A third argument is added as a second search string, not as a start position.
                result = M_tokenizer.Index(
                    Values.GetString(args[0], null),
                    new string[] { Values.GetString(args[1], null),
                    Values.GetString(args[2], null) });
            }
            // A result that is not a string becomes null before the conversion.
            return Values.GetInt(result as string, -1);
        }
    }
}
