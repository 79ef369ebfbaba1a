namespace Asn1Codec
{
	/// <summary>
	/// CMS ContentInfo (SEQUENCE, tag 48): the content type's object identifier, then the content
	/// in an explicit [0], whose decoder the identifier picks: data, signed, enveloped, encrypted or
	/// compressed data. With a sink, data content goes to it as it arrives.
	/// </summary>
	internal sealed partial class ContentTypeChoice : BerReader
	{
		public const int ContentTypeErrorCode = 224;
		private IRawSink sink;
		internal AsnSequenceBase Version = new AsnSequenceBase();
		internal ContextTaggedValue Recipient = new ContextTaggedValue(160);

		public ContentTypeChoice()
		{
			expectedTag = 48;
		}

		public ContentTypeChoice(IRawSink sink)
		{
			this.sink = sink;
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec output)
		{
			BerCodec encoder = new BerCodec();
			Version.WriteTo(encoder);
			if (Recipient.IsEmptyAllowed())
			{
				Recipient.WriteTo(encoder);
			}
			encoder.SetIdentifier(expectedTag);
			output.WriteContentPart(encoder.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			if (!Version.complete)
			{
				return offset;
			}
			// The content is optional: it is absent when the sequence ends after the identifier
			// (the end-of-contents pair, or the definite length used up).
			if (indefinite)
			{
				if (offset + 1 >= data.Length)
				{
					return offset;
				}
				if (ReadByte(data, offset) == 0 && ReadByte(data, offset + 1) == 0)
				{
					Recipient.SetEmptyAllowed(false);
				}
			}
			else if (Version.headerLength + Version.length >= length)
			{
				Recipient.SetEmptyAllowed(false);
			}
			if (Recipient.IsEmptyAllowed())
			{
				offset = Recipient.DecodeWith(data, offset, CreateContent());
				if (!Recipient.complete)
				{
					return offset;
				}
			}
			return ReadEndOfContents(data, offset);
		}

		private BerReader CreateContent()
		{
			switch (Version.Value)
			{
				case "1.2.840.113549.1.7.1":
					return new StreamingOctetString(sink);
				case "1.2.840.113549.1.7.2":
					return new CmsSignedDataCodec(sink);
				case "1.2.840.113549.1.7.3":
					return new CertificateSequence(sink);
				case "1.2.840.113549.1.7.6":
					return new IssuerCodec();
				case "1.2.840.113549.1.9.16.1.9":
					return new ParametersCodec(sink);
			}
			throw new OpmlException(ContentTypeErrorCode, "Unrecognized Content-Type object identifier " + Version.Value);
		}
	}
}
