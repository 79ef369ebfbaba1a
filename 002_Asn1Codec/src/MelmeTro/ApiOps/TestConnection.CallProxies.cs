namespace MelmeTro.ApiOps
{
    public partial class TestConnection
    {
        internal static int G<T0>(object hash, int key1, int key2) {
            return ((System.Security.Cryptography.HashAlgorithm)hash).HashSize;
        }
    }
}
