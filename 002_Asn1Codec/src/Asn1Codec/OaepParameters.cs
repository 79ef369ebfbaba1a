namespace Asn1Codec
{
	/// <summary>
	/// RSASSA-PSS parameters (SubjectPublicKeyCoder's payload for 1.2.840.113549.1.1.10): SEQUENCE
	/// (tag 48) of [0] hash algorithm, [1] mask generation algorithm, [2] salt length and [3]
	/// trailer field, each optional; the defaults are SHA-1, MGF1 over SHA-1, 20 and 1. The BER
	/// reader form of DigestAndSaltParams.
	/// </summary>
	internal sealed class OaepParameters : BerReader
	{
		internal SubjectPublicKeyCoder HashAlgorithm = new SubjectPublicKeyCoder();
		internal MaskGenAlgorithm MaskGenerator = new MaskGenAlgorithm();
		internal AsnIntegerEncoder LabelLength = new AsnIntegerEncoder();
		internal AsnIntegerEncoder TrailerField = new AsnIntegerEncoder();

		public OaepParameters()
		{
			HashAlgorithm.Oid.Value = "1.3.14.3.2.26";
			HashAlgorithm.Payload.SetEmptyAllowed(false);
			LabelLength.Value = 20;
			TrailerField.Value = 1;
			expectedTag = 48;
		}

		/// <summary>A negative salt length stands for the digest size of the hash, in bytes.</summary>
		public OaepParameters(string hashOid, string maskHashOid, int saltLength) : this()
		{
			HashAlgorithm.Oid.Value = hashOid;
			MaskGenerator.Digest.Oid.Value = maskHashOid;
			if (saltLength < 0)
			{
				try
				{
					saltLength = CryptoHelper3.GetHashSize(ThisQuarterRange.CreateHashAlgorithm<string>(OidRegistry.HashNameFromOid(hashOid), '\u009E', 'á')) / 8;
				}
				catch (System.Security.Cryptography.CryptographicException ex)
				{
					throw new OpmlException(ex);
				}
			}
			LabelLength.Value = saltLength;
		}

		/// <summary>Each field is read only when its context tag is next; a missing one keeps its default.</summary>
		protected internal override int ReadContent(byte[] data, int offset)
		{
			if (ReadByte(data, offset) == 160)
			{
				offset = ReadTagged(data, offset, 160, HashAlgorithm);
			}
			if (ReadByte(data, offset) == 161)
			{
				offset = ReadTagged(data, offset, 161, MaskGenerator);
			}
			if (ReadByte(data, offset) == 162)
			{
				offset = ReadTagged(data, offset, 162, LabelLength);
			}
			if (ReadByte(data, offset) == 163)
			{
				offset = ReadTagged(data, offset, 163, TrailerField);
			}
			complete = true;
			return offset;
		}

		private static int ReadTagged(byte[] data, int offset, int tag, BerReader field)
		{
			BerReader tagged = new BerReader();
			tagged.SetTagNumber(tag);
			offset = tagged.ReadFrom(data, offset);
			field.ReadComplete(tagged.content);
			return offset;
		}

		/// <summary>Every field is written with its tag [0]..[3], defaults included.</summary>
		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			WriteTagged(content, 160, HashAlgorithm);
			WriteTagged(content, 161, MaskGenerator);
			WriteTagged(content, 162, LabelLength);
			WriteTagged(content, 163, TrailerField);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		private static void WriteTagged(BerCodec content, int tag, BerReader field)
		{
			BerCodec tagged = new BerCodec();
			field.WriteTo(tagged);
			tagged.SetIdentifier(tag);
			content.WriteContentPart(tagged.BuildContentPart());
		}
	}
}
