namespace Asn1Codec
{
	/// <summary>
	/// PKCS#10 CertificationRequest (RFC 2986): SEQUENCE of the request info, the signature
	/// algorithm and the signature BIT STRING. The certificate manager fills it to make a request;
	/// the store manager reads one to issue its certificate.
	/// </summary>
	internal sealed class CertificateRequestBuilder : BerReader
	{
		internal CertificationRequestInfoCodec RequestInfo = new CertificationRequestInfoCodec();
		internal SubjectPublicKeyCoder SignatureAlgorithm = new SubjectPublicKeyCoder();
		internal BerReader Signature = new BerReader();

		public CertificateRequestBuilder()
		{
			expectedTag = 48;
			Signature.SetTagNumber(3);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			RequestInfo.WriteTo(content);
			SignatureAlgorithm.WriteTo(content);
			Signature.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = RequestInfo.ReadFrom(data, offset);
			if (!RequestInfo.complete)
			{
				return offset;
			}
			offset = SignatureAlgorithm.ReadFrom(data, offset);
			if (!SignatureAlgorithm.complete)
			{
				return offset;
			}
			offset = Signature.ReadFrom(data, offset);
			if (!Signature.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}

	/// <summary>
	/// CertificationRequestInfo: SEQUENCE of the version (0), the subject name, the subject public
	/// key info and the [0] attributes (a request's extensions are its 1.2.840.113549.1.9.14
	/// attribute).
	/// </summary>
	internal sealed class CertificationRequestInfoCodec : BerReader
	{
		internal VersionCoder Version = new VersionCoder();
		internal BerReader Subject = new BerReader();
		internal SubjectPublicKeyInfoCodec SubjectPublicKeyInfo = new SubjectPublicKeyInfoCodec();
		internal AttributeSet Attributes = new AttributeSet();

		public CertificationRequestInfoCodec()
		{
			expectedTag = 48;
			Subject.SetTagNumber(48);
			Attributes.SetTagNumber(160);
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Version.WriteTo(content);
			Subject.WriteTo(content);
			SubjectPublicKeyInfo.WriteTo(content);
			Attributes.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			if (!Version.complete)
			{
				return offset;
			}
			offset = Subject.ReadFrom(data, offset);
			if (!Subject.complete)
			{
				return offset;
			}
			offset = SubjectPublicKeyInfo.ReadFrom(data, offset);
			if (!SubjectPublicKeyInfo.complete)
			{
				return offset;
			}
			offset = Attributes.ReadFrom(data, offset);
			if (!Attributes.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
