namespace kwo170n
{
	internal static class dB
	{
		internal static bool G<T0>(T0 socket, int microseconds, System.Net.Sockets.SelectMode mode, int key, int check) where T0 : System.Net.Sockets.Socket
		{
			return socket.Poll(microseconds, mode);
		}
	}
}
