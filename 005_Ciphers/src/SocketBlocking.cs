namespace Ciphers
{
	/// <summary>
	/// Call helper that sets a socket's blocking mode.
	/// </summary>
	internal static class SocketBlocking
	{
		internal static void e<T0>(T0 socket, bool blocking, int key1, int key2) where T0 : System.Net.Sockets.Socket
		{
			socket.Blocking = blocking;
		}
	}
}
