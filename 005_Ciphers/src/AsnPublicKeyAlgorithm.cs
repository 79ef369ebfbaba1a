using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Ciphers
{
	/// <summary>
	/// The HPACK header tables of an HTTP/2 connection, and call helpers for the decrypting
	/// transforms, socket state and certificate chains.
	/// </summary>
	internal sealed class AsnPublicKeyAlgorithm
	{
		// the dynamic header table entries
		internal ObjectList B;

		// the table header indexes refer to
		internal HeaderTable brl;

		internal static ICryptoTransform i<T0>(T0 algorithm, byte[] key, byte[] iv, int key1, int key2) where T0 : SymmetricAlgorithm
		{
			return algorithm.CreateDecryptor(key, iv);
		}

		internal static bool f<T0>(T0 socket, int key, char salt) where T0 : Socket
		{
			return socket.Connected;
		}

		// cChain of a CERT_CHAIN_CONTEXT: after cbSize and the two words of TrustStatus
		internal static int H(IntPtr chainContext, int key1, int key2)
		{
			return Marshal.ReadInt32(chainContext, 12);
		}
	}
}
