namespace dbops
{
    public partial class OracleDataAccess
    {
        internal static int R<T0>(object encoding, int key1, int key2) {
            return ((System.Text.Encoding)encoding).CodePage;
        }
    }
}
