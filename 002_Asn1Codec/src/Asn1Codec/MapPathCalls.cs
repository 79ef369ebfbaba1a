namespace Asn1Codec
{
    internal static partial class MapPathCalls
    {
        /// <summary>Call proxy: the physical path a virtual path maps to.</summary>
        internal static object y<T0, T1>(T1 server, T0 path, int key1, int key2) where T0 : class where T1 : class {
            return ((System.Web.HttpServerUtility)(object)server).MapPath((string)(object)path);
        }
    }
}
