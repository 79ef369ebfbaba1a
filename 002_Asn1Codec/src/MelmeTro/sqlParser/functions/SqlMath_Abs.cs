/*
 * Implements ABS. Evaluate requires exactly one parameter, parses it as a double through SqlMath2,
 * and returns its absolute value as text. GetInfo describes the function and its single required
 * input.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;


namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_Abs : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='ABS ( numeric_expression )' desc='Returns the absolute (positive) value of the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The absolute (positive) value of the specified numeric expression.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate abs(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) 
        {
            if (parameters.Length != 1)
            {
                throw FunctionErrors.Create("ABS", "You must set one parameter.");
            }

            // A one-element array serves as the output slot for ValidateDouble.
            double[] values = new double[1];
            if (!SqlMath2.ValidateDouble(parameters[0], values))
            {
                SqlMath2.PropError("ABS", parameters[0]);
            }

            // Example: "-3.5" yields "3.5" and "0" yields "0". Because the result is a double,
            // integer inputs come back without any decimal part.
            return "" + Math.Abs(values[0]);
        }
    }
}
