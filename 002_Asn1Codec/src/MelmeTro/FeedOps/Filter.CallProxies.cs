namespace MelmeTro.FeedOps
{
	public partial class Filter
	{
		/// <summary>Call proxy: binds the socket to the local end point.</summary>
		internal static void BindSocket<T0, T1>(T0 socket, T1 endPoint, int key1, int key2) where T0 : System.Net.Sockets.Socket where T1 : System.Net.EndPoint
		{
			socket.Bind(endPoint);
		}
	}
}
