/*
 * Finds where a substring sits in a string by calling a shared lfind formatter, with an optional
 * start argument, and returns the formatter's result plus one.
 */
using System;
using System.Net.Sockets;

using MelmeTro;

namespace EvdeFen.Functions
{
    public class LOCATE : DbFunction
    {
        public LOCATE() : base("LOCATE", Types.Int, 2, 3) { }

        /// <summary>
        /// A single static instance serves every call on every LOCATE object.
        /// </summary>
        private static MelmeTro.Formatters.lfind logic = new MelmeTro.Formatters.lfind();

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            if (parameters[0] == null || parameters[1] == null)
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));

            object subStr = Converter.GetValueAsString(parameters[0], null);
            object src = Converter.GetValueAsString(parameters[1], null);

            // If either converted value is null, the function returns null without calling the
            // formatter.
            if (subStr is string && src as string != null)
            {
                object result;
                if (parameters.Length == 2)
                {
                    result = logic.Format((string)src, new string[] { (string)subStr });
                }
                else
                {
                    // The start is passed as text, after the substring, in the formatter's
                    // argument array.
                    object start = Converter.GetValueAsString(parameters[2], null);

                    result = logic.Format((string)src, new string[] { subStr as string, start as string });

                }

                // The formatter's result is converted to int and raised by one, so 3 becomes 4 and
                // -1 becomes 0.
                return (Converter.GetValueAsInt(result, -1) + 1);
            }
            return null;
        }
    }
}
