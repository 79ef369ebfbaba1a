/*
 * Implements CHAR. Evaluate requires exactly one parameter and parses it as an Int32. It returns
 * the character with that code for values from 0 through 255 and null for anything else. A null
 * parameter is handled before parsing and yields a string holding the NUL character.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;


namespace MelmeTro.sqlParser.functions
{
    public class SqlString_Char : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='CHAR(integer_expression)' desc='Converts the integer ASCII code to the corresponding character.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='integer_expression' desc='The integer from 0 through 255.' req=true /><output desc='The character corresponding to the specified ASCII code. A value of null is returned if the integer is not in the range from 0 to 255.'/></mirorel:info>";
        }
        /// <summary>
        /// Evaluate char(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            if (parameters.Length != 1) {
                throw new SQLParseException("CHAR", FunctionErrors.Format("You must set one parameter."));
            }

            // A null parameter never reaches Int32.Parse and instead yields a one-character string
            // containing '\0'.
            if (parameters[0] == null) {
                return "" + '\0';
            }

            // The -1 default survives any parse failure, such as "abc" or an overflow. Because it
            // fails the range check below, an unparsable input also yields null.
            int val = -1;
            try {
                val = Int32.Parse(parameters[0]);
            } catch (Exception) { }

            // Example: "65" yields "A". "256" and "-1" yield null.
            if(val >= 0 && val <= 255)
            {
                // The integer is cast directly to a UTF-16 char, so values from 128 to 255 give
                // the Latin-1 characters with those code points.
                return "" + (char)val;
            }

            return null;
        }
    }
}
