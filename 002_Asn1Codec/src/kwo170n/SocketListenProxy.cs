namespace kwo170n
{
	internal static class SocketListenProxy
	{
		internal static void t<T0>(T0 socket, int backlog, int key, int check) where T0 : System.Net.Sockets.Socket
		{
			socket.Listen(backlog);
		}
	}
}
