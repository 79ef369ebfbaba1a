namespace Asn1Codec
{
    partial class VarPAggregate
    {
        internal static bool O<T0, T1>(object rsa, object hash, object hashName, object signature, int key1, int key2) {
            return ((System.Security.Cryptography.RSACryptoServiceProvider)rsa).VerifyHash((byte[])hash, (string)hashName, (byte[])signature);
        }
    }
}
