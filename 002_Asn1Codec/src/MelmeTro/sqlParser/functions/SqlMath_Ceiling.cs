/*
 * Implements CEILING. Evaluate needs at least one parameter and parses the first one as a double
 * through SqlMath2. It passes that value to SqlMath2.Ceiling and returns the result as text.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;


namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_Ceiling : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='CEILING ( numeric_expression )' desc='Returns the smallest integer greater than or equal to the specified numeric expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='numeric_expression' desc='The expression of an indeterminate numeric data type except for the bit data type.' required='true' /><output desc='The smallest integer greater than or equal to the specified numeric expression.' xs:type='int'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate ceiling(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            // Only a missing parameter is rejected; any parameters after the first are accepted
            // and ignored.
            if (parameters.Length < 1)
            {
                throw FunctionErrors.Create("CEILING", "At least one parameter is required.");
            }

            double[] values = new double[1];
            if (!SqlMath2.ValidateDouble(parameters[0], values))
            {
                SqlMath2.PropError("CEILING", parameters[0]);
            }

            // The rounding itself happens in SqlMath2.Ceiling, and this line only turns its result
            // into a string.
            return "" + SqlMath2.Ceiling(values[0]);
        }
    }
}
