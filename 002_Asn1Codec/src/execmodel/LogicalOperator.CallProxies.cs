namespace execmodel
{
    public partial class LogicalOperator
    {
        internal static string[] R<T0>(object collection, int key1, int key2) {
            return ((System.Collections.Specialized.NameValueCollection)collection).AllKeys;
        }
    }
}
