using System;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
	internal sealed partial class ProcessState
	{
		/// <summary>Call proxy: copies the whole source array into the target from the index.</summary>
		internal static void B<T0, T1>(T0 source, T1 target, int index, int key1, int key2) where T0 : class where T1 : class
		{
			((Array)(object)source).CopyTo((Array)(object)target, index);
		}
	}

	internal sealed partial class ItemCollector2
	{
		/// <summary>Call proxy: the value's bytes in machine order.</summary>
		internal static byte[] GetUIntBytes(uint value, int key1, int key2)
		{
			return BitConverter.GetBytes(value);
		}
	}

	public abstract partial class CommandBase
	{
		/// <summary>Call proxy: a socket I/O control call.</summary>
		internal static int ControlSocket(Socket socket, IOControlCode code, byte[] input, byte[] output, int key1, char key2)
		{
			return socket.IOControl(code, input, output);
		}
	}

	internal static partial class DatabaseLockedException
	{
		/// <summary>Call proxy: sends the bytes on the socket.</summary>
		internal static int l(Socket socket, byte[] data, int offset, int count, SocketFlags flags, char key1, char key2)
		{
			return socket.Send(data, offset, count, flags);
		}
	}

	internal static partial class EndPointBinder
	{
		/// <summary>Call proxy: connects the socket to the end point.</summary>
		internal static void H<T0, T1>(T1 socket, T0 endPoint, int key1, int key2) where T0 : EndPoint where T1 : Socket
		{
			socket.Connect(endPoint);
		}
	}

	internal static partial class SocketShutdowner
	{
		/// <summary>Call proxy: shuts down one direction of the socket.</summary>
		internal static void B(Socket socket, SocketShutdown how, int key1, int key2)
		{
			socket.Shutdown(how);
		}

		internal static void B<T0>(T0 socket, SocketShutdown how, int key1, int key2) where T0 : Socket
		{
			socket.Shutdown(how);
		}
	}

	internal sealed partial class Base64Decoder2
	{
		/// <summary>Call proxy: resolves a host name.</summary>
		internal static IPHostEntry ResolveHost(string host, int key1, char key2)
		{
			return Dns.GetHostEntry(host);
		}
	}
}
