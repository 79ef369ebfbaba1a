namespace MelmeTro.help.odata
{
    partial class CalviLia_p_CacheConnection_rst
    {
        internal static bool HasPrefix<T0, T1>(object value, object prefix, int key1, int key2) {
            return ((string)value).StartsWith((string)prefix);
        }

        internal static void ImportKeyParameters<T0>(object rsa, System.Security.Cryptography.RSAParameters parameters, int key1, int key2) {
            ((System.Security.Cryptography.RSA)rsa).ImportParameters(parameters);
        }
    }
}
