using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    internal static partial class SspiNameResolver
    {
        /// <summary>Call proxy: the user name of the SSPI security context.</summary>
        internal static string F<T0>(T0 context, char key1, int key2) where T0 : SecHandle
        {
            return SystemNTLM.QueryContextAttrNames(context);
        }
    }
}
