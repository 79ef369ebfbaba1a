/*
 * Returns the smallest number among the JSON values picked out by a document and an optional path,
 * as a boxed double, or null when no value is usable. The arguments are turned into strings and
 * handed to JSON_SUM.GetValues, which does all the path parsing and node lookup. This method only
 * scans the entries it gets back.
 */
using System;
using System.Collections;
using System.Net.Sockets;

using MelmeTro;

namespace EvdeFen.Functions
{
    public class JSON_MIN : DbFunction
    {
        public JSON_MIN() : base("JSON_MIN", Types.Double, 1, 2) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            string[] param = new string[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                object para = parameters[i];
                param[i] = Converter.GetValueAsString(para, null);
            }

            //Convert Path to combined path
            ArrayList a = JSON_SUM.GetValues(param);

            // Stays null until the first non-empty entry, so a path that matches nothing, or only
            // null or empty entries, returns null rather than 0.
            object result = null;

            foreach (string i in a)
            {
                if (string.IsNullOrEmpty(i))
                    continue;

                try
                {
                    double actualValue = Converter.GetValueAsDouble(i, 0);

                    if (result == null)
                    {
                        result = actualValue;

                        continue;
                    }

                    // For entries "3", "1", "2" the result goes 3, then 1, and stays 1.
                    if (actualValue < (double)result)
                    {
                        result = actualValue;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while converting an entry is reported with that entry's text in
                    // place of the original exception.
                    throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The value {0} is not a numeric.", i));

                }
            }
            return result;
        }
    }
}
