using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	/// <summary>Call proxies: a UDP socket's QoS handle and flow (qwave).</summary>
	internal static class ConnectionOps
	{
		internal static void U(ref System.IntPtr qosHandle)
		{
			NSSystem.QOSCloseHandle(qosHandle);
			qosHandle = System.IntPtr.Zero;
		}

		/// <summary>Call proxy: takes a UDP socket out of its QoS flow (removed) and puts one in (added).</summary>
		internal static void M(Socket removed, Socket added, ref System.IntPtr qosHandle, short trafficType, ref int flowId, int flags)
		{
			NSSystem.UpdateQOS(removed, added, ref qosHandle, trafficType, ref flowId, flags);
		}
	}

	internal sealed partial class NamedPair
	{
		/// <summary>Call proxy: the scope id of an IPv6 address.</summary>
		internal static long ResolveScopeId<T0>(T0 address, int key1, char key2) where T0 : System.Net.IPAddress
		{
			return address.ScopeId;
		}
	}

	internal sealed partial class ReplaySocket
	{
		/// <summary>Call proxy: reads a socket option.</summary>
		internal static object ReadSocketOption<T0>(T0 socket, SocketOptionLevel level, SocketOptionName name, char key1, int key2) where T0 : Socket
		{
			return socket.GetSocketOption(level, name);
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class ReNameColumnAction
	{
		/// <summary>Call proxy: starts receiving one datagram with its sender and packet information.</summary>
		internal static System.IAsyncResult s<T0, T1, T2>(T1 socket, byte[] buffer, int offset, int size, System.Net.Sockets.SocketFlags flags, ref System.Net.EndPoint remote, T0 callback, T2 state, int key1, char key2)
			where T1 : System.Net.Sockets.Socket
		{
			return socket.BeginReceiveMessageFrom(buffer, offset, size, flags, ref remote, (System.AsyncCallback)(object)callback, state);
		}
	}
}
