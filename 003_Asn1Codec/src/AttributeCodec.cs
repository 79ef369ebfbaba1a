/*
 * Encodes a SEQUENCE made of an inner SEQUENCE of two object identifiers followed by a BIT STRING
 * holding raw bytes.
 */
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
	internal sealed partial class AttributeCodec : Asn1Reader
	{
		/// <summary>
		/// Object identifier written second in the inner SEQUENCE, after
		/// CryptoEngine.EcPublicKeyOid.
		/// </summary>
		internal string Label;

		internal byte[] Payload;

		public AttributeCodec()
		{
			// 48 (0x30) is the BER SEQUENCE tag.
			this.ExpectedTag = 48;
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			writer.BeginSequence();
			writer.WriteObjectIdentifier(CryptoEngine.EcPublicKeyOid);
			writer.WriteObjectIdentifier(this.Label);
			BerCodec sequence = new BerCodec();
			sequence.BeginSequence();
			sequence.WriteEncoded(writer.EncodeValue());
			// Tag 3 is the universal BIT STRING tag; Payload supplies its contents.
			sequence.WriteBitStringWithTag(this.Payload, 3);
			codec.WriteEncoded(sequence.EncodeValue());
		}
	}
}
