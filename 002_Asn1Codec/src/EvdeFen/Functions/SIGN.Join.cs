using System.Collections;
using System.Text;

namespace EvdeFen.Functions
{
    public partial class SIGN
    {
        /// <summary>
        /// Joins the items of each list in lists, in order, with separator between any two.
        /// </summary>
        internal static string Join(ArrayList lists, string separator)
        {
            StringBuilder joined = new StringBuilder();
            bool first = true;
            foreach (IEnumerable list in lists)
            {
                foreach (object item in list)
                {
                    if (!first)
                    {
                        joined.Append(separator);
                    }
                    joined.Append(item);
                    first = false;
                }
            }
            return joined.ToString();
        }
    }
}
