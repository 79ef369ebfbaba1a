namespace execmodel
{
    public partial class UnionStatement
    {
        internal static bool V<T0, T1>(object dsa, byte[] hash, object hashName, byte[] signature, int key1, int key2) {
            return ((System.Security.Cryptography.DSACryptoServiceProvider)dsa).VerifyHash(hash, (string)hashName, signature);
        }
    }
}
