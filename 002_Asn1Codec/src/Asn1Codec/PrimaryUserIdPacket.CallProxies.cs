namespace Asn1Codec
{
    internal partial class PrimaryUserIdPacket
    {
        /// <summary>Call proxy: all keys of a name-value collection.</summary>
        internal static object P<T0>(T0 values, int key1, int key2) where T0 : System.Collections.Specialized.NameValueCollection {
            return values.AllKeys;
        }
    }
}
