namespace MelmeTro.includes
{
    partial class preventCSRF_mirorel
    {
        internal static System.Security.Cryptography.PaddingMode GetPaddingMode<T0>(object algorithm, int key1, int key2) {
            return ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).Padding;
        }
    }
}
