using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys;
using nsoftware.Sys.EvdeFen;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	/// <summary>
	/// Writes an EC public key record: a SEQUENCE holding the algorithm OID pair, followed by
	/// Payload as a bit string.
	/// </summary>
	internal sealed class AttributeCodec : Asn1Reader
	{
		internal string Label;

		internal byte[] Payload;

		public AttributeCodec()
		{
			this.ExpectedTag = 48;
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			writer.BeginSequence();
			// The EC public-key OID comes first, followed by Label as the curve OID.
			writer.WriteObjectIdentifier(CryptoEngine.EcPublicKeyOid);
			writer.WriteObjectIdentifier(this.Label);
			BerCodec sequence = new BerCodec();
			sequence.BeginSequence();
			sequence.WriteEncoded(writer.EncodeValue());
			sequence.WriteBitStringWithTag(this.Payload, 3);
			codec.WriteEncoded(sequence.EncodeValue());
		}

		/// <summary>
		/// Returns the message only when key1 XOR key2 is 82. Otherwise it returns null.
		/// </summary>
		internal static string ExtractErrorMessage<T>(T exception, int key1, int key2) where T : Exception
		{
			string result = null;
			bool flag = ((key1 ^ key2) - 82) == 0;
			if (flag)
			{
				result = exception.Message;
			}
			return result;
		}
	}
}
