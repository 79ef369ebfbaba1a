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
	internal sealed partial class AsnPublicKeyAlgorithm
	{
		// the dynamic header table entries
		internal ObjectList B;

		// the table header indexes refer to
		internal Asn1Codec.StaticHeaderTable brl;



	}
}
