namespace MelmeTro
{
    public partial class MIRORELTemplate
    {
        internal static byte[] h<T0>(object data, int key1, int key2) {
            return ((System.Security.Cryptography.AsnEncodedData)data).RawData;
        }
    }
}
