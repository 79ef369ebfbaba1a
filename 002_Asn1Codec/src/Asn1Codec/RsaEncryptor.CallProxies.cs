namespace Asn1Codec
{
    internal static partial class RsaEncryptor
    {
        internal static System.Xml.XmlNode I<T0, T1>(System.Xml.XmlNode node, T1 xpath, char key1, char key2) where T1 : class
        {
            return node.SelectSingleNode(xpath as string);
        }

        /// <summary>Call proxy: RSA encryption by the crypto service provider.</summary>
        internal static byte[] R<T0>(T0 rsa, byte[] data, bool useOaep, int key1, int key2) {
            return ((System.Security.Cryptography.RSACryptoServiceProvider)(object)rsa).Encrypt(data, useOaep);
        }
    }
}
