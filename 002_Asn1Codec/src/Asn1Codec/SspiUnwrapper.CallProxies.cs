using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    internal partial class SspiUnwrapper
    {
        /// <summary>Call proxy: unwraps a message on the SSPI context, telling whether it was encrypted.</summary>
        internal static byte[] X<T0>(T0 context, byte[] data, int length, ref bool encrypted, int key1, int key2) where T0 : SecHandle
        {
            return SystemNTLM.DecryptMessage(context, data, length, ref encrypted);
        }
    }
}
