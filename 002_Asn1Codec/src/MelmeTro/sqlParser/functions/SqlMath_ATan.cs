/*
 * Implements ATAN. Evaluate requires exactly one parameter, parses it as a double through
 * SqlMath2, and returns its arc tangent in radians as text. GetInfo supplies the matching metadata
 * markup.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;



namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_ATan : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='ATAN ( float_expression )' desc='Returns the arc tangent, the angle in radians whose tangent is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the tangent of the angle to be returned.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate atan(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            if (parameters.Length != 1)
            {
                throw FunctionErrors.Create("ATAN", "You must set one parameter.");
            }

            double[] values = new double[1];
            // No range check follows, because arc tangent is defined for every finite input.
            if (!SqlMath2.ValidateDouble(parameters[0], values))
            {
                SqlMath2.PropError("ATAN", parameters[0]);
            }

            // Example: "1" yields about 0.7854 (pi/4), and a large value such as "1e9" approaches
            // pi/2.
            return "" + Math.Atan(values[0]);
        }
    }
}
