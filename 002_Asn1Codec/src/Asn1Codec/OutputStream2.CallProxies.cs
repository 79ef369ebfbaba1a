using System.Threading;

namespace Asn1Codec
{
    public partial class OutputStream2
    {
        internal static void M<T0>(ReaderWriterLock rwLock, int waitMs, char key1, int key2)
        {
            rwLock.AcquireWriterLock(waitMs);
        }
    }
}
