namespace MelmeTro.ApiOps
{
    public partial class Delete
    {
        internal static void ExitMonitor<T0>(object syncRoot, int key1, int key2) {
            System.Threading.Monitor.Exit(syncRoot);
        }

        internal static long ParseLong<T0>(object text, System.Globalization.NumberStyles style, int key1, int key2) {
            return long.Parse((string)text, style);
        }
    }
}
