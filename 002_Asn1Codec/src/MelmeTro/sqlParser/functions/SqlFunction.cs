/*
 * Base class for the parser's functions: each subclass implements Evaluate over an array of string
 * parameters. Invoke lets a caller supply those parameters in two parts, copies them into one list
 * with the first part ahead of the second, and evaluates that list once.
 */
using System.Collections.Generic;

namespace MelmeTro.sqlParser.functions
{
    public abstract class SqlFunction
    {
        /// <summary>
        /// These namespace markup fragments reappear word for word inside the subclasses' GetInfo
        /// strings, where they are written inline instead of referring to these constants.
        /// </summary>
        public const string StringNamespace = "<ns prefix=SqlString         name=http://www.melmetro.com/formatters/string />";
        public const string DateNamespace = "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />";
        public const string MathNamespace = "<ns prefix=SqlMath        name=http://www.melmetro.com/formatters/string />";

        internal Dictionary<string, FunctionInput> inputs;

        /// <summary>
        /// Evaluate the function with its parameters
        /// </summary>
        public abstract string Evaluate(string[] parameters);

        /// <summary>
        /// Evaluate the function with two lists of parameters joined in order
        /// </summary>
        public string Invoke(string[] first, string[] rest)
        {
            List<string> all = new List<string>();
            // A null or empty first part is skipped, so Invoke(null, {"a"}) evaluates {"a"}.
            if (first != null && first.Length > 0)
            {
                foreach (string p in first)
                {
                    all.Add(p);
                }
            }
            if (rest.Length > 0)
            {
                foreach (string p in rest)
                {
                    all.Add(p);
                }
            }
            return Evaluate(all.ToArray());
        }
    }
}
