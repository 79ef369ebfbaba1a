using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class IncludeCTag
    {
        /// <summary>Returns a slot to the semaphore; its count before.</summary>
        internal static int c<T0>(Semaphore semaphore, int key1, char key2)
        {
            return semaphore.Release();
        }
    }
}
