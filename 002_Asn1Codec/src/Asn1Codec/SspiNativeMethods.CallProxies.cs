using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    internal sealed partial class SspiNativeMethods
    {
        /// <summary>Call proxy: deletes the SSPI context and frees the credentials, clearing both handles.</summary>
        internal static void l(ref SecHandle credentials, ref SecHandle context, int key1, int key2)
        {
            SystemNTLM.FreeHandles(ref credentials, ref context);
        }
    }
}
