using System.Collections.Generic;
using EvdeFen.Sql;

namespace Asn1Codec
{
    internal static partial class IntParser
    {
        /// <summary>
        /// Whether the expression is a parameter placeholder.
        /// </summary>
        internal static bool B(SqlExpression expression)
        {
            SqlValueExpression value = expression as SqlValueExpression;
            return value != null && value.IsParameter();
        }

        /// <summary>
        /// The dotted name at the start of the text, as three entries: catalog, schema and name,
        /// null where the name has fewer parts ("dbo.proc" gives null, "dbo", "proc").
        /// </summary>
        internal static string[] SplitName(SqlTokenizer tokenizer)
        {
            List<string> parts = new List<string>();
            SqlToken token = tokenizer.NextToken();
            while (token != null)
            {
                parts.Add(token.Value);
                SqlToken next = tokenizer.LookaheadToken2();
                if (next == null || !next.Is("."))
                {
                    break;
                }
                tokenizer.NextToken();
                token = tokenizer.NextToken();
            }
            string[] names = new string[3];
            for (int i = 0; i < parts.Count && i < 3; i++)
            {
                names[2 - i] = parts[parts.Count - 1 - i];
            }
            return names;
        }
    }
}
