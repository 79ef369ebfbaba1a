namespace Asn1Codec
{
	/// <summary>Call proxies of the local address lister: the socket I/O control call and the buffer address.</summary>
	internal partial class CryptoWrapperException
	{
		internal static int y<T0>(T0 socket, int ioControlCode, byte[] input, byte[] output, int key1, int key2) {
			return ((System.Net.Sockets.Socket)(object)socket).IOControl(ioControlCode, input, output);
		}
	}

	internal static partial class PointerHelper
	{
		internal static long u(ref System.IntPtr pointer, int key1, int key2) {
			return pointer.ToInt64();
		}
	}
}

/// <summary>Sets the scope id that the address lister reads from a native IPv6 socket address.</summary>
internal static partial class AddressWriter
{
	internal static void l<T0>(T0 address, int scopeId, int key1, int key2) {
		((System.Net.IPAddress)(object)address).ScopeId = scopeId;
	}
}
