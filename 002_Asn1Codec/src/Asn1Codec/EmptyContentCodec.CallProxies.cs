using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class EmptyContentCodec
    {
        internal static void M<T0>(Mutex mutex, char key1, char key2)
        {
            mutex.ReleaseMutex();
        }
    }
}
