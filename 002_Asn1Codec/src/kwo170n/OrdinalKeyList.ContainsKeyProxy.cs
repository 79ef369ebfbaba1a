using System.Collections;

namespace kwo170n
{
    internal sealed partial class OrdinalKeyList
    {
        /// <summary>
        /// A plain ContainsKey check. code and tag are not used.
        /// </summary>
        internal static bool b<T0, T1>(T1 table, T0 key, int code, char tag) where T1 : Hashtable
        {
            return table.ContainsKey(key);
        }
    }
}
