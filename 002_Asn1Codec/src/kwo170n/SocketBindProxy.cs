namespace kwo170n
{
	internal static class SocketBindProxy
	{
		internal static void E<T0, T1>(T1 socket, T0 endPoint, int key, int check) where T0 : System.Net.EndPoint where T1 : System.Net.Sockets.Socket
		{
			socket.Bind(endPoint);
		}
	}
}
