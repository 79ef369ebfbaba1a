namespace Asn1Codec
{
	internal sealed partial class NetworkConstants
	{
		/// <summary>Call proxy: closes the socket.</summary>
		internal static void ArrayUtil<T0>(T0 socket, char key1, int key2) where T0 : System.Net.Sockets.Socket
		{
			socket.Close();
		}
	}
}
