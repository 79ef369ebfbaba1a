namespace MelmeTro.includes {
    internal sealed partial class config_rst {
        internal static void SetKeySize<T0>(T0 algorithm, int size, char key1, int key2) where T0 : System.Security.Cryptography.AsymmetricAlgorithm {
            algorithm.KeySize = size;
        }
    }
}
