/*
 * Codes a SEQUENCE (tag 48, 0x30) of Version then Attributes. WriteTo encodes both into a fresh
 * BerCodec and hands it to the writer as one tagged content part. ReadContent reads them in the
 * same order.
 */
using System;

namespace Asn1Codec
{
	internal sealed class CertificateAttributesCodec : BerReader
	{
		internal AlgorithmIdentifierCodec Version = new AlgorithmIdentifierCodec();
		internal ContentInfoNullCodec Attributes = new ContentInfoNullCodec();
		public CertificateAttributesCodec()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec writer)
		{
			var content = new BerCodec();
			Version.WriteTo(content);
			Attributes.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Version.ReadFrom(data, offset);
			// An incomplete member stops reading at the offset reached, before the next member and
			// before the end-of-contents step.
			if (Version.complete == false)
			{
				return offset;
			}
			offset = Attributes.ReadFrom(data, offset);
			if (Attributes.complete == false)
			{
				return offset;
			}
			offset = ReadEndOfContents(data, offset);
			return offset;
		}
	}
}
