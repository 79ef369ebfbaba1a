namespace Asn1Codec {
    internal static partial class RsaEncryptor {
        /// <summary>Call proxy: RSA encryption by the crypto service provider.</summary>
        internal static byte[] R<T0>(T0 rsa, byte[] data, bool useOaep, int key1, int key2) {
            return ((System.Security.Cryptography.RSACryptoServiceProvider)(object)rsa).Encrypt(data, useOaep);
        }
    }
}
