namespace Asn1Codec
{
    internal partial class RsaReaderKey
    {
        /// <summary>Call proxy: the value of a name in a name-value collection.</summary>
        internal static string LookupValue<T0, T1>(T1 values, T0 name, int key1, int key2) where T0 : class where T1 : System.Collections.Specialized.NameValueCollection {
            return values[(string)(object)name];
        }
    }
}
