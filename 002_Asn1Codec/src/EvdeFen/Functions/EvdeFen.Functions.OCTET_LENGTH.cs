/*
 * Returns the number of bytes the argument's string form takes in Encoding.Default, as a boxed
 * int.
 */
using System;
using System.Text;


namespace EvdeFen.Functions
{
    public class OCTET_LENGTH : DbFunction
    {
        public OCTET_LENGTH() : base("OCTET_LENGTH", Types.Double, 1, 1) { }

        public override object Evaluate(object[] parameters)
        {
            CheckParameters(parameters);

            string str = Converter.GetValueAsString(parameters[0], "");

            try
            {
                // Encoding.Default is UTF-8 on .NET Core and later, where "é" counts as 2 bytes;
                // on .NET Framework it is the system ANSI code page.
                return Encoding.Default.GetByteCount(str);
            }
            catch (Exception ex)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("It doesn't support to convert the '{0}' to '{1}'.", parameters[0].GetType().ToString(), "BINARY"));
            }
        }
    }
}
