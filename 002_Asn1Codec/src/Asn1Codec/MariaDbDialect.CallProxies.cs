namespace Asn1Codec {
    internal sealed partial class MariaDbDialect {
        /// <summary>Call proxy: RSA decryption by the crypto service provider.</summary>
        internal static byte[] v<T0>(T0 rsa, byte[] data, bool useOaep, int key1, int key2) {
            return ((System.Security.Cryptography.RSACryptoServiceProvider)(object)rsa).Decrypt(data, useOaep);
        }
    }
}
