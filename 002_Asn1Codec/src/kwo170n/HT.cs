namespace kwo170n
{
	internal static class HT
	{
		internal static void f<T0>(T0 socket, int key, int check) where T0 : System.Net.Sockets.Socket
		{
			socket.Close();
		}
	}
}
