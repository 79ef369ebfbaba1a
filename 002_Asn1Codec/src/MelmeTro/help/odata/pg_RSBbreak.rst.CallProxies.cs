namespace MelmeTro.help.odata
{
    internal sealed partial class pg_RSBbreak_rst
    {
        internal static System.Security.Cryptography.DSAParameters ExportDsaParameters<T0>(T0 algorithm, bool includePrivateParameters, int key1, int key2) where T0 : System.Security.Cryptography.DSA {
            return algorithm.ExportParameters(includePrivateParameters);
        }
    }
}
