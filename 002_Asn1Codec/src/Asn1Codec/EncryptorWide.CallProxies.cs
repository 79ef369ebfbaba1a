using System.Threading;

namespace Asn1Codec
{
    internal partial class EncryptorWide
    {
        internal static void O<T0>(ReaderWriterLock rwLock, char key1, int key2)
        {
            rwLock.ReleaseReaderLock();
        }
    }
}
