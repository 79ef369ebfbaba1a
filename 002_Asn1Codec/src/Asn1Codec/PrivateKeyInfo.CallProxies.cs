using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class PrivateKeyInfo
    {
        internal static bool WaitForHandle<T0>(T0 handle, int millis, int key1, int key2) where T0 : WaitHandle
        {
            return handle.WaitOne(millis);
        }
    }
}
