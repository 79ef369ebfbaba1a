namespace Asn1Codec
{
	/// <summary>
	/// The mask generation algorithm of RSAES-OAEP parameters (HashAlgorithmCoder's [1]): SEQUENCE
	/// (tag 48) of the MGF identifier and its hash algorithm; by default MGF1 over SHA-1, the hash
	/// parameters absent.
	/// </summary>
	internal sealed class MaskGenAlgorithm : BerReader
	{
		internal AsnSequenceBase Oid = new AsnSequenceBase();

		internal SubjectPublicKeyCoder Digest = new SubjectPublicKeyCoder();

		public MaskGenAlgorithm()
		{
			expectedTag = 48;
			Oid.Value = OidRegistry.MgfOid;
			Digest.Oid.Value = "1.3.14.3.2.26";
			Digest.Payload.SetEmptyAllowed(false);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Oid.WriteTo(content);
			Digest.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Oid.ReadFrom(data, offset);
			if (!Oid.complete)
			{
				return offset;
			}
			offset = Digest.ReadFrom(data, offset);
			if (!Digest.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
