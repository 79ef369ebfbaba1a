/*
 * Codes a SEQUENCE (tag 48) of a VersionCoder Header then a CertExtensionsCoder Name, written in
 * that order into one tagged content part. ReadContent reads them in the same order and stops at
 * the offset reached when either is incomplete.
 */
namespace Asn1Codec
{
		internal sealed class IssuerCodec : BerReader
		{
				internal VersionCoder Header = new VersionCoder();
				internal CertExtensionsCoder Name = new CertExtensionsCoder();

				public IssuerCodec()
				{
						expectedTag = 48;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						this.Header.WriteTo(content);
						this.Name.WriteTo(content);
						content.SetIdentifier(expectedTag);
						writer.WriteContentPart(content.BuildContentPart());
				}

				protected internal override int ReadContent(byte[] data, int offset)
				{
						offset = this.Header.ReadFrom(data, offset);
						if (this.Header.complete == false)
						{
								return offset;
						}
						offset = this.Name.ReadFrom(data, offset);
						if (this.Name.complete == false)
						{
								return offset;
						}
						offset = ReadEndOfContents(data, offset);
						return offset;
				}
		}
}
