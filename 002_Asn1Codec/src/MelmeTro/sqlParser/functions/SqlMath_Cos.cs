/*
 * Implements COS. Evaluate needs at least one parameter and parses the first as a double through
 * SqlMath2. It returns the cosine of that angle in radians as text.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;



namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_Cos : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='COS ( float_expression )' desc='Returns the trigonometric cosine of the specified angle in radians in the specified expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the specified angle in radians.' required='true' /><output desc='The trigonometric cosine of the angle.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate cos(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            // Only the absence of a parameter raises an error, so any parameters after the first
            // are ignored.
            if (parameters.Length < 1)
            {
                throw FunctionErrors.Create("COS", "You must set one parameter.");
            }

            double[] values = new double[1];
            if (!SqlMath2.ValidateDouble(parameters[0], values))
            {
                SqlMath2.PropError("COS", parameters[0]);
            }

            // Example: "0" yields "1", and "3.14159" yields a value close to -1.
            return "" + Math.Cos(values[0]);
        }
    }
}
