/*
 * Implements CONTAINS on top of a shared ContainsFormatter. Evaluate requires exactly two
 * parameters and passes the text to search as the formatter's value. The formatter's arguments are
 * the text to find and the strings "1" and "0", which match the 1-or-0 result described in
 * GetInfo.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;


namespace MelmeTro.sqlParser.functions
{
    public class SqlString_Contains : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            // The metadata is built by concatenating three pieces and stored as an object, then
            // returned through an 'as string' conversion.
            object contains = "<mirorel:info title='CONTAINS(expressionToSearch, expressionToFind)' desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.'><ns prefix=SqlString " +
                "        name=http://www.melmetro.com/formatters/string /><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req='true'/><input name='expressionToFind' desc='The character expression to find.' req='true'/>"+
                "<output desc='Returns 1 if expressionToFind is found within expressionToSearch; otherwise, 0.' xs:type='int'/></mirorel:info>";

            return contains as string;
        }

        /// <summary>
        /// Evaluate contains(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            if (parameters.Length != 2)
            {
                // The error is labelled with the name that FunctionUtil.GetName derives from this
                // instance, not with a fixed literal.
                throw FunctionErrors.Create(FunctionUtil.GetName(this), "Two parameters are required.");
            }

            // Example: CONTAINS('abc', 'b') calls Format("abc", {"b", "1", "0"}).
            return containsFormatter.Format(parameters[0], new String[] { parameters[1], "1", "0" });
        }

        /// <summary>
        /// A single static formatter is shared by every SqlString_Contains instance.
        /// </summary>
        private static ContainsFormatter containsFormatter = new ContainsFormatter();
    }
}
