using nsoftware.Sys.Internal.Public;

namespace Ciphers {
    internal partial class OutputBuffer {
        /// <summary>Call proxy: releases an SSPI credential handle (as 002's XCD.m for SecurityContextHandle2).</summary>
        internal static void k<T0>(T0 handle, int key1, int key2) where T0 : SecHandle
        {
            SecurityBase.FreeCredentialsHandle(handle);
        }
    }
}
