/*
 * Returns the first n characters of the first argument's string form, or null when that argument
 * is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;

using MelmeTro;

namespace EvdeFen.Functions
{
    public partial class LEFT : DbFunction
    {
        public LEFT() : base("LEFT", Types.String, 2, 2) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            object result;
            if (parameters[0] == null)
                result = null;
            else
            {
                IEnumerable<char> source = Converter.GetValueAsString(parameters[0], null);

                int count = -1;
                count = Converter.GetValueAsInt(parameters[1], 0);
                // Negative counts are rejected with a function exception; a count of zero gives an
                // empty string.
                if (count < 0)
                {
                    throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The count value requires a positive number."));
                }

                // Counts past the end are clamped to the length: "hello" with 3 gives "hel", and
                // "hi" with 5 gives "hi".
                result = ((string)source).Substring(0, (count > ((string)source).Length ? ((string)source).Length : count));
            }
            return result;
        }
    }
}
