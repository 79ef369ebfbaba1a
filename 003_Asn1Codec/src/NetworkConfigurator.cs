/*
 * Sets HTTP decompression, a socket option or a multicast local address, or starts a DNS lookup,
 * each only when two key arguments XOR to a fixed constant; two helpers also rewrite an entry of a
 * shared static table.
 */
using System.Net;
using System.Net.Sockets;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec {
internal sealed class NetworkConfigurator : TarHeader {

	public NetworkConfigurator() : base() { }

	public NetworkConfigurator(string name) : base(name) { }

	public NetworkConfigurator(string name, string value) : base(name, value) { }

	public NetworkConfigurator(string name, StreamAdapter stream) : base(name, stream) { }

	internal static void ConfigureDecompression<T0>(T0 request, DecompressionMethods methods, int key, short check)
	                     where T0 : HttpWebRequest
	{
		// For example, check 0 and key 75 give 75 - 75 = 0, so decompression is set; any other
		// pair leaves the request unchanged.
		if (((check ^ key) - 75) == 0) {
			request.AutomaticDecompression = methods;
		}
		// Runs whether or not the gate passed, keeping only bits present in both entries and in
		// 200.
		CharTableHolder.CharTable[296] = (char)(CharTableHolder.CharTable[296] & RcpSession.ProbeBuffer[141] & 200);
	}

	internal static void ApplySocketOption<T0>(T0 socket, SocketOptionLevel level, SocketOptionName name, int value, int key, short check)
	                     where T0 : Socket
	{
		if (((key ^ check) - 106) == 0) {
			socket.SetSocketOption(level, name, value);
		}
	}

	internal static void QueryDnsRecords<T0, T1>(T1 host, int recordType, T0 callback, short check, char key)
	                     where T0 : CDNSAPIDLL.DNSEntryCallback
	                     where T1 : class
	{
		// Updated before the gate, so it changes even when no lookup runs.
		HmacSha12.SharedBytes[405] = (byte)((HmacSha12.SharedBytes[405] | check) & 193);
		if (((key ^ check) - 45) == 0) {
			// A host that is not a string throws InvalidCastException here.
			CDNSAPIDLL.GetDNSRecords((string)(object)host, recordType, callback);
		}
	}

	internal static void SetMulticastLocalAddress<T0, T1>(T1 option, T0 address, short key, short check)
	                     where T0 : IPAddress
	                     where T1 : MulticastOption
	{
		if (((key ^ check) - 38) == 0) {
			option.LocalAddress = address;
		}
	}
}
}
