namespace Asn1Codec
{
	internal sealed partial class AttributeValueSet
	{
		/// <summary>Call proxy: starts accepting a connection on the socket.</summary>
		internal static System.IAsyncResult Q<T0, T1, T2>(T2 socket, T0 callback, T1 state, int key1, int key2) where T2 : System.Net.Sockets.Socket
		{
			return socket.BeginAccept((System.AsyncCallback)(object)callback, state);
		}
	}
}
