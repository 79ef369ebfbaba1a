namespace Asn1Codec
{
	/// <summary>
	/// CMS ContentInfo: SEQUENCE (tag 48) of the content type and an optional [0] content whose
	/// reader the type picks (enveloped, signed, data, compressed, encrypted data); content bytes
	/// go to the sink when one is given. The BER reader form of ContentTypeDispatcher.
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

		/// <summary>The content is written only while it is marked present.</summary>
		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			Version.WriteTo(content);
			if (Recipient.IsEmptyAllowed())
			{
				Recipient.WriteTo(content);
			}
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		/// <summary>
		/// After the type, an end-of-contents pair (indefinite form) or the end of the definite
		/// length means the content is absent; an unknown type with content is an error.
		/// </summary>
		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			if (!Version.complete)
			{
				return offset;
			}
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
				if (Version.Value == "1.2.840.113549.1.7.3")
				{
					offset = Recipient.DecodeWith(data, offset, new CertificateSequence(sink));
				}
				else if (Version.Value == "1.2.840.113549.1.7.2")
				{
					offset = Recipient.DecodeWith(data, offset, new CmsSignedDataCodec(sink));
				}
				else if (Version.Value == "1.2.840.113549.1.7.1")
				{
					offset = Recipient.DecodeWith(data, offset, new StreamingOctetString(sink));
				}
				else if (Version.Value == "1.2.840.113549.1.9.16.1.9")
				{
					offset = Recipient.DecodeWith(data, offset, new ParametersCodec(sink));
				}
				else if (Version.Value == "1.2.840.113549.1.7.6")
				{
					offset = Recipient.DecodeWith(data, offset, new IssuerCodec());
				}
				else
				{
					throw new OpmlException(ContentTypeErrorCode, "Unrecognized Content-Type object identifier " + Version.Value);
				}
			}
			if (Recipient.IsEmptyAllowed() && !Recipient.complete)
			{
				return offset;
			}
			return ReadEndOfContents(data, offset);
		}
	}
}
