using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class EcCurve
    {
        internal static void u<T0>(ReaderWriterLock rwLock, int key1, int key2)
        {
            rwLock.ReleaseWriterLock();
        }
    }
}
