using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace kwo170n
{
    internal sealed class HostUnknownException : Exception
    {
        /// <summary>
        /// Contructor
        /// </summary>
        internal HostUnknownException() : base("Host unknown.")
        {
        }
        
    }

	internal sealed class AddressHelper
	{
		/// <summary>
		/// Returns a .NET IPAddress ready for Binding.
		/// </summary>
		/// <param name="b">Host name or address; if null or empty, localhost is used.</param>
		/// <returns>IPAddress for .BIND()</returns>
		internal static IPAddress GetBindAddress(string b)
		{
			IPAddress f = null;
            if (b == null || b.Length == 0)
            {
 			    b = "localhost";
            }
            f = IPFromString(b, false);
            return f;
		}

		/// <summary>
		/// Returns a .NET IPAddress ready for Connection.
		/// </summary>
		/// <param name="b">Host name or address; must not be empty.</param>
		/// <returns></returns>
		internal static IPAddress GetConnectAddress(string b)
		{
			IPAddress f = null;
            if (b.Length == 0)
		    {
                throw new HostUnknownException();
            }
            f = IPFromString(b, false);
            return f;
		}
		
		/// <summary>
		/// Parses an address or resolves a host name, preferring the requested address family.
		/// </summary>
		/// <param name="b"></param>
		/// <param name="IPv6"></param>
		/// <returns></returns>
		private static IPAddress IPFromString(string b, bool IPv6)
		{
			IPAddress f;
			if (IPAddress.TryParse(b, out f))
			{
				return f;
			}
			else
			{
				IPHostEntry g = Dns.GetHostEntry(b);

				if (g.AddressList.Length > 0)
				{
					foreach (IPAddress bg in g.AddressList)
					{
						if (bg.AddressFamily == (IPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							return bg;
						}
					}
					return g.AddressList[0];
				}
				else
				{
					throw new HostUnknownException();
				}
			}
		}

		internal static IPAddress GetLocalAddress()
		{
			return GetBindAddress("");
		}

		/// <summary>
		/// Converts an IPV4 Address to four bytes in a uint8_t array.
		/// </summary>
		/// <param name="b">IP Address (IPV4).</param>
		/// <returns>Byte array containing IPV4 Address.</returns>
		internal static byte[] ToBytes(IPAddress b)
		{
			byte[] d = new byte[sizeof(int)];

			uint c = (uint)(b.Address);

			for (int i = 0; i < 4; ++i)
			{
				d[i] = (byte)c;
				c >>= 8;
			}

			return d;
		}

		internal sealed class Holder
		{
			internal Fpj value;

			internal Holder()
			{
			}
		}
	}

    /// <summary>
    /// Lists the addresses of the local network interfaces.
    /// </summary>
    internal sealed class InterfaceAddresses
    {
        private const uint SioAddressListQuery = 0x48000016;

        internal static ArrayList Query(bool ipv6)
        {
            IntPtr buffer = Marshal.AllocHGlobal(2048);
            ArrayList addresses = new ArrayList();
            Socket socket = null;
            if (ipv6)
            {
                socket = new Socket(AddressFamily.InterNetworkV6, SocketType.Stream, ProtocolType.IP);
            }
            else
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);
            }
            byte[] output = new byte[2048];
            socket.IOControl((int)SioAddressListQuery, new byte[0], output);
            Marshal.Copy(output, 0, buffer, output.Length);
            int count = Marshal.ReadInt32(buffer, 0);
            int offset = IntPtr.Size;
            for (int i = 0; i < count; i++)
            {
                IntPtr sockaddr = Marshal.ReadIntPtr(new IntPtr(buffer.ToInt64() + offset));
                IPAddress address;
                if (ipv6)
                {
                    byte[] bytes = new byte[16];
                    for (int j = 0; j < bytes.Length; j++)
                    {
                        bytes[j] = Marshal.ReadByte(sockaddr, 8 + j);
                    }
                    address = new IPAddress(bytes);
                    address.ScopeId = Marshal.ReadInt32(sockaddr, 24);
                }
                else
                {
                    byte[] bytes = new byte[4];
                    for (int j = 0; j < bytes.Length; j++)
                    {
                        bytes[j] = Marshal.ReadByte(sockaddr, 4 + j);
                    }
                    address = new IPAddress(bytes);
                }
                addresses.Add(address);
                offset += IntPtr.Size * 2;
            }
            Marshal.FreeHGlobal(buffer);
            return addresses;
        }
	}
}
