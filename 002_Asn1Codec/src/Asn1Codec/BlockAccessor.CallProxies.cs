namespace Asn1Codec
{
    internal partial class BlockAccessor
    {
        /// <summary>Call proxy: adds a header to an HTTP response.</summary>
        internal static void i<T0, T1, T2>(T2 response, T0 name, T1 value, int key1, int key2) where T0 : class where T1 : class where T2 : class {
            ((System.Web.HttpResponse)(object)response).AppendHeader((string)(object)name, (string)(object)value);
        }
    }
}
