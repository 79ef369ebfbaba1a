/*
 * Encodes and decodes a SEQUENCE of four explicitly tagged fields, [0] to [3]: a hash algorithm
 * identifier, a signature identifier, a digest length and a trailing integer. The constructors
 * fill in defaults, so when decoding, any absent tag keeps its default. When encoding, the two
 * identifier fields are left out while they carry the default hash identifier.
 */
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using nsoftware.Sys;
using nsoftware.Sys.EvdeFen;
using nsoftware.Sys.Internal;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	internal sealed class SignerInfoCodec : Asn1Reader
	{
		/// <summary>
		/// Defaults to the hash identifier set in the constructors, with its parameters left out.
		/// </summary>
		internal DigestAlgorithmIdentifier Algorithm = new DigestAlgorithmIdentifier();

		internal AlgorithmIdentifierCodec Signature = new AlgorithmIdentifierCodec();

		/// <summary>
		/// Digest length in bytes; defaults to 20.
		/// </summary>
		internal Asn1IntegerReader DigestValue = new Asn1IntegerReader();

		/// <summary>
		/// Integer written under [3]; defaults to 1.
		/// </summary>
		internal Asn1IntegerReader EncryptedDigest = new Asn1IntegerReader();

		public SignerInfoCodec()
		{
			this.Algorithm.Algorithm.ObjectId = "1.3.14.3.2.26";
			this.Algorithm.Payload.SetIsValid(false);
			this.DigestValue.IntegerValue = 20;
			this.EncryptedDigest.IntegerValue = 1;
			this.ExpectedTag = 48;
		}

		/// <summary>
		/// Sets the same defaults first, then overrides them with the given identifiers and length.
		/// </summary>
		public SignerInfoCodec(string hashOid, string signatureOid, int digestLength)
		{
			this.Algorithm.Algorithm.ObjectId = "1.3.14.3.2.26";
			this.Algorithm.Payload.SetIsValid(false);
			this.DigestValue.IntegerValue = 20;
			this.EncryptedDigest.IntegerValue = 1;
			this.ExpectedTag = 48;
			this.Algorithm.Algorithm.ObjectId = hashOid;
			this.Signature.Parameters.Algorithm.ObjectId = signatureOid;
			// A negative digestLength is derived from the hash's bit length: a 256-bit hash gives
			// 256 / 8 = 32.
			bool flag = digestLength < 0;
			if (flag)
			{
				digestLength = CryptoBridge.GetHashBitLength(ObjectIds.HashNameFromOid(hashOid)) / 8;
			}
			this.DigestValue.IntegerValue = digestLength;
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			// Each tag is optional and checked in order by peeking at the next byte. A matching
			// wrapper is read with a temporary reader, and its Data is parsed into the field.
			bool flag = this.ReadByte(data, offset) == 160;
			if (flag)
			{
				Asn1Reader reader = new Asn1Reader();
				reader.SetTag(160);
				offset = reader.Decode(data, offset);
				this.Algorithm.ReadRequired(reader.Data);
			}
			flag = this.ReadByte(data, offset) == 161;
			if (flag)
			{
				Asn1Reader reader = new Asn1Reader();
				reader.SetTag(161);
				offset = reader.Decode(data, offset);
				this.Signature.ReadRequired(reader.Data);
			}
			flag = this.ReadByte(data, offset) == 162;
			if (flag)
			{
				Asn1Reader reader = new Asn1Reader();
				reader.SetTag(162);
				offset = reader.Decode(data, offset);
				this.DigestValue.ReadRequired(reader.Data);
			}
			flag = this.ReadByte(data, offset) == 163;
			if (flag)
			{
				Asn1Reader reader = new Asn1Reader();
				reader.SetTag(163);
				offset = reader.Decode(data, offset);
				this.EncryptedDigest.ReadRequired(reader.Data);
			}
			// Marked complete whether or not any tag was found; absent fields keep their
			// constructor values.
			this.IsComplete = true;
			int result = offset;
			return result;
		}

		public override void Encode(BerCodec codec)
		{
			BerCodec writer = new BerCodec();
			bool flag = this.Algorithm != null;
			if (flag)
			{
				// [0] is written only when the hash identifier differs from the default one.
				flag = !XmlName.AreEqual<string, string>(this.Algorithm.Algorithm.ObjectId, "1.3.14.3.2.26", 556, 603);
				if (flag)
				{
					BerCodec tagged = new BerCodec();
					this.Algorithm.Encode(tagged);
					tagged.SetTag(160);
					writer.WriteEncoded(tagged.EncodeValue());
				}
			}
			flag = this.Signature != null;
			if (flag)
			{
				flag = this.Signature.Parameters == null;
				if (!flag)
				{
					// [1] is written only when the nested signature identifier differs from that
					// same default identifier.
					flag = !XmlName.AreEqual<string, string>(this.Signature.Parameters.Algorithm.ObjectId, "1.3.14.3.2.26", 168, 223);
					if (flag)
					{
						BerCodec tagged = new BerCodec();
						this.Signature.Encode(tagged);
						tagged.SetTag(161);
						writer.WriteEncoded(tagged.EncodeValue());
					}
				}
			}
			// [2] and [3] are always written.
			BerCodec field = new BerCodec();
			this.DigestValue.Encode(field);
			field.SetTag(162);
			writer.WriteEncoded(field.EncodeValue());
			field = new BerCodec();
			this.EncryptedDigest.Encode(field);
			field.SetTag(163);
			writer.WriteEncoded(field.EncodeValue());
			writer.SetTag(this.ExpectedTag);
			codec.WriteEncoded(writer.EncodeValue());
		}
	}
}
