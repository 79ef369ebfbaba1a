using System.Net.Sockets;

namespace kwo170n
{
internal sealed partial class Http2ConnectionState
{
	internal static string T<T0>(T0 value, int key, int check)
	{
		return ((string)(object)value).ToLower();
	}

	internal static AddressFamily s<T0>(T0 socket, int key, int check) where T0 : Socket
	{
		return socket.AddressFamily;
	}

	internal sealed class k
	{
		internal ObjectVector e;

		internal k()
		{
		}
	}
}
}
