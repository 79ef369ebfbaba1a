using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
	internal static partial class ArrayCopyHelper
	{
		/// <summary>Puts the value in the table under the key.</summary>
		internal static void F(Hashtable table, object key, object value)
		{
			table[key] = value;
		}

		internal static void F(Array source, int sourceIndex, Array target, int targetIndex, int count)
		{
			Array.Copy(source, sourceIndex, target, targetIndex, count);
		}

		/// <summary>A reader of the stream's text.</summary>
		internal static TextReader z(Stream stream)
		{
			return new StreamReader(stream);
		}

		/// <summary>The address of the socket's remote end.</summary>
		internal static string U(Socket socket)
		{
			return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
		}

		/// <summary>The port of the socket's remote end.</summary>
		internal static int w(Socket socket)
		{
			return ((IPEndPoint)socket.RemoteEndPoint).Port;
		}

		/// <summary>This machine's host name.</summary>
		internal static string e()
		{
			return Dns.GetHostName();
		}

		/// <summary>The first address the host name resolves to, IPv6 or IPv4 as asked.</summary>
		internal static string d(string host, bool ipv6)
		{
			AddressFamily family = ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
			foreach (IPAddress address in Dns.GetHostAddresses(host))
			{
				if (address.AddressFamily == family)
				{
					return address.ToString();
				}
			}
			throw new SocketException((int)SocketError.HostNotFound);
		}
	}
}
