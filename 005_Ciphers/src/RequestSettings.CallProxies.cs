namespace Ciphers
{
    internal sealed partial class RequestSettings
    {
        internal static bool ContainsKeyOf<T0, T1>(T1 table, T0 key, short keyA, char keyB) where T1 : System.Collections.Hashtable
        {
            return table.ContainsKey((object)key);
        }
    }
}
