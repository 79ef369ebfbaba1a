using System;
using System.Data;
using MelmeTro;

namespace EvdeFen.Functions
{
    /// <summary>
    /// <para>The STARTSWITH function returns 1 if the string 
    /// contains following certain strings at its beginning. The function accepts the following parameter types: string, string.</para>
    /// To use the STARTSWITH function in a query, you can use the following syntax:
    /// <code>
    /// SELECT * FROM Customers WHERE Name = STARTSWITH('DataDirect', 'Data')
    /// </code>
    /// </summary>
    public class STARTSWITH : DbFunction
    {
        /// <summary>
        /// Constructor for the class <b>STARTSWITH</b>.
        /// </summary>
        public STARTSWITH() : base("STARTSWITH", DbType.Int32, 2, 2) { }

        /// <summary>
        /// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
        /// correct and then returns 1 if parameter starts with specific phrase.
        /// <para>The number of parameters for STARTSWITH function usually is "2". The example of parameter is ('DataDirect', 'Data').</para>
        /// </summary>
        /// <param name="parameters">Array of Objects with parameters.</param>
        /// <returns>1 or 0; False if the string is null.</returns>
        public override object Evaluate(object[] parameters)
        {
            base.CheckParameters(parameters);

            // This path returns a boolean false, while every other path returns an Int32 of 1 or
            // 0.
            if (parameters[0] == null)
                return false;

            if (parameters[1] == null)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
            }

            // Both strings are trimmed before comparing, so leading spaces in either argument are
            // ignored.
            String string1 = Converter.GetValueAsString(parameters[0], "").Trim();
            String string2 = Converter.GetValueAsString(parameters[1], "").Trim();

            // StartsWith uses the current culture and is case-sensitive; an empty prefix always
            // gives 1.
            var value = (string1.StartsWith(string2)) ? 1 : 0;

            return value;
        } // Evaluate
    } // STARTSWITH
}
