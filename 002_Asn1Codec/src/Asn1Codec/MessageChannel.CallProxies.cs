namespace Asn1Codec {
    public partial class MessageChannel {
        internal static void ImportDsaKey<T0>(T0 dsa, System.Security.Cryptography.DSAParameters parameters, char key1, int key2) where T0 : System.Security.Cryptography.DSA {
            dsa.ImportParameters(parameters);
        }
    }
}
