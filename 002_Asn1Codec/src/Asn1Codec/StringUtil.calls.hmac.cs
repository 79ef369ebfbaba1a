namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>Call proxy: the bytes as Base64 text (CryptoHelper2's HMAC results).</summary>
        internal static string aD(byte[] data)
        {
            return System.Convert.ToBase64String(data);
        }
    }
}
