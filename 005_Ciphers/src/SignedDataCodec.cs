/*
 * Codes an ASN.1 SEQUENCE (tag 48) of three required sections followed by an optional [0] section
 * (tag 160). Encoding writes the optional section only when its GetBer flag is set. Decoding reads
 * the three sections in order, then decides whether the optional one is present by peeking at the
 * next byte, and IsTagged records that this peek has already run.
 */
namespace Ciphers
{
	class SignedDataCodec : Asn1Element
	{
		internal CertificateExtensionEncoder HeaderSection;
		internal PlainExtension BodySection;
		internal ReaderExtension TrailerSection;
		internal AttributeTypeSet OptionalSection;
		public SignedDataCodec()
		{
			HeaderSection = new CertificateExtensionEncoder();
			BodySection = new PlainExtension();
			TrailerSection = new ReaderExtension();
			OptionalSection = new AttributeTypeSet();

			// IsTagged starts false so the first decode peeks for the optional section; the
			// optional flag starts false so a fresh instance encodes without it.
			base.IsTagged = false;
			Tag = 48;//SEQUENCE
			OptionalSection.SetBer(false);
			OptionalSection.Tag = 160;
		}

		public override void Encode(BerStream stream)
		{
			BerStream ms = new BerStream();
			HeaderSection.Encode(ms);
			BodySection.Encode(ms);
			TrailerSection.Encode(ms);
			if (OptionalSection.GetBer())
			{
				OptionalSection.SetTag(160);
				OptionalSection.Encode(ms);
			}
			ms.SetTag(Tag);
			stream.WriteSegment(ms.BuildEncoded());
		}
		protected internal override int ReadValue(byte[] cbArr, int nLevelStartOffset)
		{
			// Content end offset: a start of 10 with Length 40 gives 50, and reaching 50 after the
			// three sections means no optional section follows.
			int nMyEndOffset = nLevelStartOffset + Length;
			int nCurrOffset = HeaderSection.ReadElement(cbArr, nLevelStartOffset);

			if (!HeaderSection.IsDone)
			{
				return nCurrOffset;
			}
			nCurrOffset = BodySection.ReadElement(cbArr, nCurrOffset);
			if (!((Asn1Element)BodySection).IsDone)
			{
				return nCurrOffset;
			}
			nCurrOffset = TrailerSection.ReadElement(cbArr, nCurrOffset);
			if (!TrailerSection.IsDone)
			{
				return nCurrOffset;
			}
			if (nCurrOffset == nMyEndOffset)
			{
				nCurrOffset = SkipEndMarker(cbArr, nCurrOffset);
				return nCurrOffset;
			}
			// The optional element may or may not be there,
			// the later case of which reads off the end of the buffer,
			// so we do the following check:
			if (!base.IsTagged)
			{
				// Returns before peeking when the offset is already past the buffer, since
				// ReadUnsignedByte would otherwise read beyond it.
				if (nCurrOffset >= cbArr.Length)
				{
					return nCurrOffset;
				}
				checkOptionalElements(cbArr, nCurrOffset);
			}
			if (OptionalSection.GetBer())
			{
				nCurrOffset = OptionalSection.ReadElement(cbArr, nCurrOffset);
			}
			nCurrOffset = SkipEndMarker(cbArr, nCurrOffset);
			return nCurrOffset;
		}
		void checkOptionalElements(byte[] byteArr, int currOffset)
		{
			// 0xA0 is the context-specific constructed [0] tag, matching the 160 the optional
			// section is encoded with.
			if (ReadUnsignedByte(byteArr, currOffset) == 0xA0)
			{
				OptionalSection.SetBer(true);
			}
			base.IsTagged = true;
		}
	}
}
