namespace kwo170n
{
	internal static class FFE
	{
		internal static void e<T0>(T0 socket, System.Net.Sockets.SocketShutdown how, int key, int check) where T0 : System.Net.Sockets.Socket
		{
			socket.Shutdown(how);
		}
	}
}
