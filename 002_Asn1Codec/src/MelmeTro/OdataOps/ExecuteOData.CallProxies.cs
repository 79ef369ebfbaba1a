namespace MelmeTro.OdataOps
{
    public partial class ExecuteOData
    {
        internal static System.Security.Cryptography.CipherMode GetCipherMode<T0>(object algorithm, int key1, int key2) {
            return ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).Mode;
        }

        internal static void CloseConnection<T0>(object connection, int key1, int key2) {
            ((System.Data.Common.DbConnection)connection).Close();
        }
    }
}
