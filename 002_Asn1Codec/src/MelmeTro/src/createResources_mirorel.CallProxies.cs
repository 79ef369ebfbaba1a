namespace MelmeTro.src
{
    partial class createResources_mirorel
    {
        internal static void Y<T0>(object algorithm, byte[] iv, int key1, int key2) {
            ((System.Security.Cryptography.SymmetricAlgorithm)algorithm).IV = iv;
        }
    }
}
