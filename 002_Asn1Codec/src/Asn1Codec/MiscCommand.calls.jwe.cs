namespace Asn1Codec
{
	internal sealed partial class MiscCommand
	{
		/// <summary>Call proxy: sets an integer option on the socket.</summary>
		internal static void SetSocketOption<T0>(T0 socket, System.Net.Sockets.SocketOptionLevel level, System.Net.Sockets.SocketOptionName name, int value, char key1, int key2) where T0 : System.Net.Sockets.Socket
		{
			socket.SetSocketOption(level, name, value);
		}
	}
}
