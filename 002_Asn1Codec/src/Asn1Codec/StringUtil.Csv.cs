using System.Collections;
using System.Text;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>Writes each list in rows as one delimited line (as 006's Utilities.ToCsv): a value is quoted, its
        /// quotes doubled, when quoteAll is set or it holds a quote, the separator or a line break.</summary>
        internal static string Join(ObjectStack2 rows, string separator, bool quoteAll)
        {
            string quote = "\"";
            string newLine = System.Environment.NewLine;
            StringBuilder text = new StringBuilder();
            foreach (IList row in rows)
            {
                bool first = true;
                foreach (object item in row)
                {
                    if (!first)
                    {
                        text.Append(separator);
                    }
                    first = false;
                    string value = "";
                    if (item != null)
                    {
                        value = item.ToString().Replace(quote, quote + quote);
                    }
                    if (quoteAll || value.IndexOf(quote) != -1 || value.IndexOf(separator) != -1 || value.IndexOf(newLine) != -1)
                    {
                        text.Append(quote + value + quote);
                    }
                    else
                    {
                        text.Append(value);
                    }
                }
                text.Append(newLine);
            }
            return text.ToString();
        }
    }
}
