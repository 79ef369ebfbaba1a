namespace Asn1Codec
{
    internal partial class ConnectionFactoryHelper
    {
        internal static object CreateConnection<T0>(T0 factory, int key1, int key2) where T0 : System.Data.Common.DbProviderFactory {
            return factory.CreateConnection();
        }
    }
}
