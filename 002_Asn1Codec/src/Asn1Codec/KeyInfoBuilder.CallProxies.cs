using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class KeyInfoBuilder
    {
        internal static void y<T0>(ReaderWriterLock rwLock, int waitMs, int key1, char key2)
        {
            rwLock.AcquireReaderLock(waitMs);
        }
    }
}
