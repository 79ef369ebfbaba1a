namespace MelmeTro.Formatters
{
    public partial class patindex
    {
        internal static void SetKeySize<T0>(object algorithm, int size, int key1, int key2) {
            ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).KeySize = size;
        }
    }
}
