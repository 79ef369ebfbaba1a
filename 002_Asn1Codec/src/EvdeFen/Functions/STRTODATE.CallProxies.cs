namespace EvdeFen.Functions
{
    public partial class STRTODATE
    {
        internal static System.PlatformID GetPlatform<T0>(object os, int key1, int key2) {
            return ((System.OperatingSystem)os).Platform;
        }

        internal static System.PlatformID i<T0>(object os, int key1, int key2) {
            return ((System.OperatingSystem)os).Platform;
        }
    }
}
