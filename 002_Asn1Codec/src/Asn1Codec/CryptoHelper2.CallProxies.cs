namespace Asn1Codec
{
    public partial class CryptoHelper2
    {
        internal static System.Text.Encoding SelectEncoding(int key1, int key2) {
            return System.Text.Encoding.UTF8;
        }
    }
}
