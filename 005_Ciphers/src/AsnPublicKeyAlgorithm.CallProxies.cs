using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System;

namespace Ciphers
{
	internal sealed partial class AsnPublicKeyAlgorithm
	{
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
