/*
 * Implements ASIN. Evaluate requires exactly one parameter and parses it as a double through
 * SqlMath2. It returns null for values outside [-1, 1] and otherwise returns the arc sine in
 * radians, converted to text.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;



namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_ASin : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='ASIN ( float_expression )' desc='Returns the arc sine, the angle in radians whose sine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the sine of the angle to be returned. Values outside the range from -1 to 1 return null.' required='true' /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate asin(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            if (parameters.Length != 1)
            {
                throw FunctionErrors.Create("ASIN", "You must set one parameter.");
            }

            // A one-element array serves as the output slot that ValidateDouble fills with the
            // parsed value.
            double[] values = new double[1];
            if (!SqlMath2.ValidateDouble(parameters[0], values))
            {
                SqlMath2.PropError("ASIN", parameters[0]);
            }

            // Example: "1" yields about 1.5708 (pi/2), and "-1.5" yields null.
            if (-1 > values[0] || values[0] > 1)
            {
                return null;
            }

            // Concatenating with "" converts the double to text using the current culture's number
            // format.
            return "" + Math.Asin(values[0]);
        }
    }
}
