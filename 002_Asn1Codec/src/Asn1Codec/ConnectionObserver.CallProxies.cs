namespace Asn1Codec
{
    public abstract partial class ConnectionObserver
    {
        internal static void ResetTable<T0>(T0 table, int key1, int key2) where T0 : System.Collections.Hashtable {
            table.Clear();
        }
    }
}
