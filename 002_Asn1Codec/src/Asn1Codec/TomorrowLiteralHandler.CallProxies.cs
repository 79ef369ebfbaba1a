namespace Asn1Codec
{
    internal sealed partial class TomorrowLiteralHandler
    {
        internal static void OpenConnection<T0>(T0 connection, int key1, int key2) where T0 : System.Data.Common.DbConnection {
            connection.Open();
        }
    }
}
