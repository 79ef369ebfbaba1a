using System.Net.Sockets;

namespace MelmeTro.AppOps
{
    public partial class WebEnd
    {
        /// <summary>Whether the socket is connected.</summary>
        internal static bool IsSocketReady<T0>(T0 socket, int key1, char key2) where T0 : Socket
        {
            return socket.Connected;
        }
    }
}
