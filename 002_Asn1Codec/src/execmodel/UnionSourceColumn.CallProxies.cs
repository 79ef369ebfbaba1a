namespace execmodel
{
    partial class UnionStatement
    {
        internal partial class UnionSourceColumn
        {
            internal static System.Data.Common.DbProviderFactory GetProviderFactory<T0>(object providerName, int key1, int key2) {
                return System.Data.Common.DbProviderFactories.GetFactory((string)providerName);
            }
        }
    }
}
