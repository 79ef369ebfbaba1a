/*
 * Implements CHARINDEX through a shared IndexOfFormatter. Evaluate accepts two or three
 * parameters, given in SQL order as the text to find, the text to search and an optional start
 * position. It reorders them so that the text to search becomes the formatter's value and the
 * remaining parameters become its arguments.
 */
using System;


using MelmeTro.@public.sqlParser;
using MelmeTro.@public.dsProvider.SQL;
using MelmeTro.@public.exceptions;


namespace MelmeTro.sqlParser.functions
{
    public class SqlString_IndexOf : SqlFunction, IFunction
    {
        /// <summary>
        /// Function meta data
        /// </summary>
        public string GetInfo() {

            return @"<mirorel:info title='CHARINDEX(expressionToFind ,expressionToSearch [,start_location ])' desc='Returns the starting position of the specified expression in the character string.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='expressionToFind' desc='The character expression to find.' req=true/><input name='expressionToSearch' desc='The character expression, typically a column, to search.' req=true/><input name='start_location' desc='The optional character position to start searching for expressionToFind in expressionToSearch.'/><output desc='The starting position if found. Otherwise, returns -1.' xs:type='int'/></mirorel:info>";
        }

        /// <summary>
        /// Evaluate indexof(xxx)
        /// </summary>
        public override string Evaluate(String[] parameters) {

            // Parameter counts outside 2 to 3 are rejected before any formatting, with separate
            // messages for too few and too many.
            if (parameters.Length < 2)
            {
                throw FunctionErrors.Create(FunctionUtil.GetName(this), "You must set at least two parameters.");
            }

            if (parameters.Length > 3)
            {
                throw FunctionErrors.Create(FunctionUtil.GetName(this), "You can set at most three parameters.");
            }

            // Example: CHARINDEX('b', 'abc') becomes Format("abc", {"b"}), and CHARINDEX('b',
            // 'abc', '2') becomes Format("abc", {"b", "2"}).
            if (parameters.Length == 2)
            {
                return indexOfFormatter.Format(parameters[1], new string[] { parameters[0] });
            } else {
                return indexOfFormatter.Format(parameters[1], new String[] { parameters[0], parameters[2] });
            }
        }

        /// <summary>
        /// A single static formatter is shared by every SqlString_IndexOf instance.
        /// </summary>
        private static IndexOfFormatter indexOfFormatter = new IndexOfFormatter();
    }
}
