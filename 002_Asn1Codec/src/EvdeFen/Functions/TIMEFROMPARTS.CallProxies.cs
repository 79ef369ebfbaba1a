namespace EvdeFen.Functions
{
    public partial class TIMEFROMPARTS
    {
        internal static void StartListening<T0>(object socket, int backlog, int key1, int key2) {
            ((System.Net.Sockets.Socket)socket).Listen(backlog);
        }
    }
}
