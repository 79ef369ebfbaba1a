namespace MelmeTro.help.odata
{
    partial class pg_op_filemove_rst
    {
        internal static void GenerateCipherKey<T0>(object algorithm, int key1, int key2) {
            ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).GenerateKey();
        }
    }
}
