using System.Net.Sockets;

namespace Asn1Codec
{
    internal sealed partial class CachedResultTable
    {
        /// <summary>Sets the socket's blocking mode.</summary>
        internal static void ConfigureSocket<T0>(T0 socket, bool blocking, int key1, char key2) where T0 : Socket
        {
            socket.Blocking = blocking;
        }
    }
}
