namespace Asn1Codec
{
	internal sealed partial class CombinedHashAlgorithm
	{
		/// <summary>Call proxy: the socket's local end point.</summary>
		internal static System.Net.EndPoint GetLocalEndPoint<T0>(T0 socket, char key1, int key2) where T0 : System.Net.Sockets.Socket
		{
			return socket.LocalEndPoint;
		}
	}
}
