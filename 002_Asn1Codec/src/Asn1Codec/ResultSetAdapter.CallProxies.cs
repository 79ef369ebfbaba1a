namespace Asn1Codec
{
    internal partial class ResultSetAdapter
    {
        /// <summary>Call proxy: whether the list holds the item.</summary>
        internal static bool ProbeState<T0, T1>(T0 list, T1 item, int key1, int key2) where T0 : System.Collections.ArrayList {
            return list.Contains(item);
        }
    }
}
