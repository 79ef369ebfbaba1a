namespace Asn1Codec
{
    internal partial class KeyValueEntry
    {
        /// <summary>Call proxy: an enumerator over a name-object collection.</summary>
        internal static object EnumerateCollection<T0>(T0 collection, int key1, int key2) where T0 : System.Collections.Specialized.NameObjectCollectionBase {
            return collection.GetEnumerator();
        }
    }
}
