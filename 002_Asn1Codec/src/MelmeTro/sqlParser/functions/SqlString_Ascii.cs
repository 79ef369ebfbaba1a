using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;


namespace MelmeTro.sqlParser.functions
{
    /// <summary>
    /// ASCII of the first character of the argument.
    /// </summary>
    public class SqlString_Ascii : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='ASCII(character_expression)' desc='Returns the ASCII code value of the left-most character of the character expression.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='character_expression' desc='The character expression.' req='true' /><output desc='The ASCII code value of the left-most character of the character expression.' xs:type='int'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate ascii(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            // No argument or a null argument gives "0" instead of an error.
            if (parameters.Length == 0 || parameters[0] == null || parameters[0].Length == 0) 
            {
                return "" + 0;
            }

            // An empty string has no first character, so it also gives "0" above. The result is the
            // UTF-16 code unit, so it can be above 127.
            return ((int)parameters[0][0]) + "";
        }
    }
}
