/*
 * Reads a DSA private key from one packed buffer and validates it.
 */
using System;
using System.Data.SqlTypes;
using System.Xml.Schema;
using System.Web;
using System.Timers;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;
using nsoftware.Sys.Internal;
using System.Security.Cryptography;
using Ciphers;
using PacketBuffer = Asn1Codec.PacketBuffer;

#pragma warning disable 1591

namespace Ciphers
{
	internal sealed class PasswordKeyReader : DsaKeyBase
	{
		public PasswordKeyReader(byte[] pubKeyEncoded, string comment)
		{
			PacketBuffer reader = new PacketBuffer(pubKeyEncoded);
			try
			{
				// Two leading 32-bit values are read and ignored. The numbers then follow in the
				// order P, G, Q, Y, X, with G before Q, unlike the other DSA readers here.
				reader.ReadInt32();
				reader.ReadInt32();
				PrimeP = new CipherKey(1, reader.ReadBits());
				Generator = new CipherKey(1, reader.ReadBits());
				PrimeQ = new CipherKey(1, reader.ReadBits());
				PublicValue = new CipherKey(1, reader.ReadBits());
				PrivateValue = new CipherKey(1, reader.ReadBits());
			}
			catch (Exception)
			{
				throw new CodecException(280, "Error decoding key: password was incorrect.");
			}
			ValidateDsaKeyData(comment);
		}
		internal sealed class ParseState
		{
			internal int Position;
			internal bool IsDone;

			internal ParseState()
			{
			}
		}
	}
}
