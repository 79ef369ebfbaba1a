/*
 * Implements ACOS. GetInfo returns the function's descriptive metadata markup. Evaluate takes
 * exactly one string and converts it to a single-precision value through SqlMath2. It returns null
 * when that value lies outside [-1, 1], and otherwise returns the arc cosine in radians as text.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;



namespace MelmeTro.sqlParser.functions
{
    public class SqlMath_ACos : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='ACOS ( float_expression )' desc='Returns the arc cosine, the angle in radians whose cosine is the specified float expression.'><ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string /><input name='float_expression' desc='The float expression that specifies the cosine of the angle to be returned. Values outside the range from -1 to 1 return null.' req=true /><output desc='The angle in radians.' xs:type='double'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate acos(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            if (parameters.Length != 1)
            {
                throw FunctionErrors.Create("ACOS", "You must set one parameter.");
            }

            // A one-element array serves as the output slot that ValidateSingle fills with the
            // parsed value.
            float[] values = new float[1];
            if (!SqlMath2.ValidateSingle(parameters[0], values))
            {
                SqlMath2.JustError("ACOS", parameters[0]);
            }

            // Range guard: "0.5" passes and yields about 1.0472 (pi/3), while "2" yields null
            // instead of reaching Math.Acos.
            if (-1 > values[0] || values[0] > 1)
            {
                return null;
            }

            // The float is widened to double for Math.Acos, and string concatenation formats the
            // result with the current culture.
            return "" + Math.Acos(values[0]);
        }
    }
}
