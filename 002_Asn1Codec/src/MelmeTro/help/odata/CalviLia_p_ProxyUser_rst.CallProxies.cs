namespace MelmeTro.help.odata
{
    partial class CalviLia_p_ProxyUser_rst
    {
        /// <summary>Call proxy: raw RSA decryption of a value.</summary>
        internal static byte[] DecryptBytes<T0>(T0 rsa, byte[] data, int key1, int key2) {
            return ((System.Security.Cryptography.RSA)(object)rsa).DecryptValue(data);
        }
    }
}
