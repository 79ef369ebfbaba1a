/*
 * Implements COT. Evaluate parses its first parameter as a double through SqlMath2 and returns the
 * cotangent of that angle in radians as text. The cotangent is computed as cosine divided by sine.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;



namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_Cot : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='COT ( float_expression )' desc='Returns the trigonometric cotangent of the angle in radians specified by float_expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression of the angle in radians.' required='true' /><output desc='Returns the trigonometric cotangent of the angle in radians.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate cot(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            // Only the absence of a parameter is rejected, so extra parameters are ignored.
            if (parameters.Length < 1)
            {
                throw FunctionErrors.Create("COT", "You must set one parameter.");
            }

            double[] values = new double[1];
            if (!SqlMath2.ValidateDouble(parameters[0], values))
            {
                SqlMath2.PropError("COT", parameters[0]);
            }

            // Example: "0.7854" yields about 1. For "0", Math.Sin returns 0, so the double
            // division produces positive infinity instead of throwing.
            return ""+((Math.Cos(values[0]) / Math.Sin(values[0])));
        }
    }
}
