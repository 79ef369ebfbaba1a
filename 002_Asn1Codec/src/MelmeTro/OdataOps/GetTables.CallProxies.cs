namespace MelmeTro.OdataOps
{
    public partial class GetTables
    {
        internal static void FillRandomBytes<T0>(object generator, byte[] data, int key1, int key2) {
            ((System.Security.Cryptography.RandomNumberGenerator)generator).GetBytes(data);
        }
    }
}
