/*
 * Implements CONCAT by joining every parameter, in order, with no separator. GetInfo describes two
 * required inputs plus optional extra inputs.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;


namespace MelmeTro.sqlParser.functions
{
    public class SqlString_Concat : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='CONCAT(string_value1, string_value2 [, string_valueN])' desc='Returns the string that is the concatenation of two or more string values.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='string_value1' desc='The first string to be concatenated.' req=true/><input name='string_value2' desc='The second string to be concatenated.' req=true/><input name='*' desc='The optional additional strings to be concatenated.' /><output desc='The concatenated string.' /></mirorel:info>";
        }

        /// <summary>
        /// Evaluate concat(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            // The parameter count is not checked here: whatever array arrives, including one with
            // a single element, is passed to FunctionUtil.Join with an empty separator.
            return FunctionUtil.Join("", parameters);
        }
    }
}
