namespace MelmeTro.help.odata
{
    partial class pg_serveriis7dot5_rst
    {
        internal static System.Collections.IEnumerator GetKeys<T0>(object collection, int key1, int key2) {
            return ((System.Collections.Specialized.NameObjectCollectionBase)collection).GetEnumerator();
        }
    }
}
