/*
 * Codes a SEQUENCE (tag 48) of Header, KeySizeCodec and ContentInfo, written and read in that
 * order. Reading stops at the offset reached when a member is incomplete, before the
 * end-of-contents step.
 */
namespace Asn1Codec
{
	internal sealed class ParametersCodec : BerReader
	{
		internal VersionCoder Header = new VersionCoder();
		internal CipherParametersCodec KeySizeCodec = new CipherParametersCodec();
		internal ContentTypeChoice ContentInfo = new ContentTypeChoice();
		public ParametersCodec()
		{
			expectedTag = 48;
		}

		public ParametersCodec(IRawSink sink)
		{
			expectedTag = 48;
			// Field initializers have already built every member, so this only swaps ContentInfo
			// for one bound to sink.
			ContentInfo = new ContentTypeChoice(sink);
		}

		public override void WriteTo(BerCodec writer)
		{
			var content = new BerCodec();
			Header.WriteTo(content);
			KeySizeCodec.WriteTo(content);
			ContentInfo.WriteTo(content);
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override int ReadContent(byte[] data, int offset)
		{
			offset = Header.ReadFrom(data, offset);
			if (Header.complete == false)
			{
				return offset;
			}
			offset = KeySizeCodec.ReadFrom(data, offset);
			if (KeySizeCodec.complete == false)
			{
				return offset;
			}
			offset = ContentInfo.ReadFrom(data, offset);
			if (ContentInfo.complete == false)
			{
				return offset;
			}
			offset = ReadEndOfContents(data, offset);
			return offset;
		}
	}
}
