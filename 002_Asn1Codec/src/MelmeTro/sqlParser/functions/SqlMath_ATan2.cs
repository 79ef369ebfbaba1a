/*
 * Implements the two-argument arc tangent, named ATN2 in its metadata and errors. Evaluate
 * requires exactly two parameters and parses each one as a double through SqlMath2. A negative
 * value is reported through XError, and the two values then go to Math.Atan2.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;



namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_ATan2 : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='ATN2 ( float_expression1 , float_expression2 )' desc='Returns the angle in radians between the positive x-axis and the ray from the origin to the point (y, x) where x and y are the values of the two specified float expressions.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression1' desc='The float expression that is the y-coordinate.' required='true' /><input name='float_expression2' desc='The float expression that is the x-coordinate.' required='true' /><output desc='The angle in radians between the two coordinates.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate atn2(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            if (parameters.Length != 2)
            {
                throw FunctionErrors.Create("ATN2", "Two parameters are required.");
            }

            // The same one-element slot is reused for both parameters, so each value is copied out
            // (to x, then to y) before the next parse overwrites it.
            double[] values = new double[1];
            if (!SqlMath2.ValidateDouble(parameters[0], values))
            {
                SqlMath2.PropError("ATN2", parameters[0]);
            }
            // Each parsed value is checked for sign right after its own parse, so the error names
            // the exact parameter that was negative.
            if (values[0] < 0)
            {
                SqlMath2.XError("ATN2", parameters[0]);
            }
            double x = values[0];

            if (!SqlMath2.ValidateDouble(parameters[1], values))
            {
                SqlMath2.PropError("ATN2", parameters[1]);
            }
            if (values[0] < 0)
            {
                SqlMath2.XError("ATN2", parameters[1]);
            }
            double y = values[0];

            // Math.Atan2 takes the y-coordinate first, so the first parameter (held in x) is used
            // as y. Example: "1", "1" yields about 0.7854.
            return "" + Math.Atan2(x, y);
        }

    }
}
