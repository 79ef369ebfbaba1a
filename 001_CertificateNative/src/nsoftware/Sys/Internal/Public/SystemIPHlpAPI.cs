using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// The host's network parameters as iphlpapi's GetNetworkParams gives them (FIXED_INFO).
	/// </summary>
	public class NetworkParameters
	{
		public string hostName = "";
		public string domainName = "";
		/// <summary>The first DNS server of the list.</summary>
		public string dnsServer = "";
		/// <summary>The other DNS servers, separated by spaces.</summary>
		public string otherDNSServers = "";
		/// <summary>NetBIOS node type: 1 broadcast, 2 peer-to-peer, 4 mixed, 8 hybrid.</summary>
		public int nodeType = 0;
		public string scopeId = "";
		public bool routingEnabled = false;
		public bool proxyEnabled = false;
		public bool dnsEnabled = false;
	}

	/// <summary>
	/// The IP helper (iphlpapi) queries of the network configuration.
	/// </summary>
	public static class SystemIPHlpAPI
	{
		private const int ERROR_BUFFER_OVERFLOW = 111;

		[DllImport("iphlpapi", EntryPoint = "GetNetworkParams")]
		private static extern int GetNetworkParamsNative(IntPtr pFixedInfo, ref int pOutBufLen);

		/// <summary>IP_ADDR_STRING of iptypes.h.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct IpAddrString
		{
			public IntPtr Next;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string IpAddress;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
			public string IpMask;
			public int Context;
		}

		/// <summary>FIXED_INFO of iptypes.h.</summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		private struct FixedInfo
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
			public string HostName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
			public string DomainName;
			public IntPtr CurrentDnsServer;
			public IpAddrString DnsServerList;
			public int NodeType;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string ScopeId;
			public int EnableRouting;
			public int EnableProxy;
			public int EnableDns;
		}

		/// <summary>
		/// Queries the network parameters; a failed query throws Win32Exception with the error.
		/// </summary>
		public static NetworkParameters GetNetworkParams()
		{
			int size = 0;
			int status = GetNetworkParamsNative(IntPtr.Zero, ref size);
			if (status != 0 && status != ERROR_BUFFER_OVERFLOW)
			{
				throw new Win32Exception(status);
			}
			IntPtr buffer = Marshal.AllocHGlobal(size);
			try
			{
				status = GetNetworkParamsNative(buffer, ref size);
				if (status != 0)
				{
					throw new Win32Exception(status);
				}
				FixedInfo info = (FixedInfo)Marshal.PtrToStructure(buffer, typeof(FixedInfo));
				NetworkParameters result = new NetworkParameters();
				result.hostName = info.HostName;
				result.domainName = info.DomainName;
				result.dnsServer = info.DnsServerList.IpAddress;
				StringBuilder others = new StringBuilder();
				IntPtr next = info.DnsServerList.Next;
				while (next != IntPtr.Zero)
				{
					IpAddrString server = (IpAddrString)Marshal.PtrToStructure(next, typeof(IpAddrString));
					if (others.Length > 0)
					{
						others.Append(' ');
					}
					others.Append(server.IpAddress);
					next = server.Next;
				}
				result.otherDNSServers = others.ToString();
				result.nodeType = info.NodeType;
				result.scopeId = info.ScopeId;
				result.routingEnabled = info.EnableRouting != 0;
				result.proxyEnabled = info.EnableProxy != 0;
				result.dnsEnabled = info.EnableDns != 0;
				return result;
			}
			finally
			{
				Marshal.FreeHGlobal(buffer);
			}
		}
	}
}
