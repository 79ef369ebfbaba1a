using System.Collections;

namespace Asn1Codec
{
    internal static partial class SocketHelper
    {
        /// <summary>Stores value under key, replacing what the key held.</summary>
        internal static void Put(Hashtable table, object key, object value)
        {
            table[key] = value;
        }

        /// <summary>The value stored under key, or null.</summary>
        internal static object Get(Hashtable table, object key)
        {
            return table[key];
        }
    }
}
