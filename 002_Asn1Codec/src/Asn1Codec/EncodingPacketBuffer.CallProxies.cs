using System.Threading;

namespace Asn1Codec
{
    internal sealed partial class EncodingPacketBuffer
    {
        internal static Thread GetCurrentThread(int key1, int key2)
        {
            return Thread.CurrentThread;
        }
    }
}
