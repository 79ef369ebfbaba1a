namespace Asn1Codec
{
    public partial class TableInfoCollection
    {
        internal static void ClearList<T0>(T0 list, int key1, int key2) {
            ((System.Collections.ArrayList)(object)list).Clear();
        }
    }
}
