using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
	internal static partial class SocketHelper
	{
		/// <summary>The address of the socket's remote end.</summary>
		internal static string P(Socket socket)
		{
			return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
		}

		/// <summary>The port of the socket's remote end.</summary>
		internal static int z(Socket socket)
		{
			return ((IPEndPoint)socket.RemoteEndPoint).Port;
		}

		/// <summary>The port of the socket's local end.</summary>
		internal static int N(Socket socket)
		{
			return ((IPEndPoint)socket.LocalEndPoint).Port;
		}

		/// <summary>The address of the socket's local end.</summary>
		internal static string g(Socket socket)
		{
			return ((IPEndPoint)socket.LocalEndPoint).Address.ToString();
		}

		/// <summary>This machine's host name.</summary>
		internal static string i()
		{
			return Dns.GetHostName();
		}

		/// <summary>This machine's first address, as a syslog header names a host without its name.</summary>
		internal static string S()
		{
			return Dns.GetHostAddresses(Dns.GetHostName())[0].ToString();
		}

		/// <summary>Every address the host name resolves to.</summary>
		internal static string[] Q(string host)
		{
			IPAddress[] addresses = Dns.GetHostAddresses(host);
			string[] result = new string[addresses.Length];
			for (int i = 0; i < addresses.Length; i++)
			{
				result[i] = addresses[i].ToString();
			}
			return result;
		}

		/// <summary>The first address the host name resolves to, IPv6 or IPv4 as asked.</summary>
		internal static string B(string host, bool ipv6)
		{
			return ArrayCopyHelper.d(host, ipv6);
		}

		/// <summary>The value a hash table keeps under the key.</summary>
		internal static object g(System.Collections.Hashtable table, object key)
		{
			return table[key];
		}

		/// <summary>Keeps the value under the key, in place of any value it had.</summary>
		internal static void S(System.Collections.Hashtable table, object key, object value)
		{
			table[key] = value;
		}

		/// <summary>How many entries a hash table holds.</summary>
		internal static int h(System.Collections.Hashtable table)
		{
			return table.Count;
		}

		/// <summary>The keys of a hash table, one at a time.</summary>
		internal static System.Collections.IEnumerator S(System.Collections.Hashtable table)
		{
			return table.Keys.GetEnumerator();
		}
	}
}
