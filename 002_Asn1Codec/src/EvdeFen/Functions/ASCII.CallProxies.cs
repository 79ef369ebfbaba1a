using System.Threading;

namespace EvdeFen.Functions
{
    public partial class ASCII
    {
        internal static void d<T0>(T0 handle, char key1, int key2) where T0 : EventWaitHandle
        {
            handle.Reset();
        }
    }
}
