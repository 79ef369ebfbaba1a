/*
 * Codes a SEQUENCE (tag 48) of a Header, whose Value is a dotted identifier string, and a body in
 * context tag 0xA0 (160). Reading picks the body's inner decoder from Header.Value: one identifier
 * gets a PolicyCodec, another a plain AsnPrimitive, and any other an AsnPrimitive with
 * SetRequireEnd(false). Writing emits Header then Body as they stand, with no such choice.
 */
using System;

namespace Asn1Codec
{
		internal sealed class CertificatePolicyCodec : BerReader
		{
				internal AsnSequenceBase Header = new AsnSequenceBase();
				internal ContextTaggedValue Body = new ContextTaggedValue(160);

				public CertificatePolicyCodec()
				{
						expectedTag = 48;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						Header.WriteTo(content);
						this.Body.WriteTo(content);
						content.SetIdentifier(expectedTag);
						writer.WriteContentPart(content.BuildContentPart());
				}

				protected internal override int ReadContent(byte[] data, int offset)
				{
						offset = Header.ReadFrom(data, offset);
						// Without a complete Header there is no value to choose the body decoder
						// by, so reading stops here.
						if (Header.complete == false)
						{
								return offset;
						}
						if ((Header.Value == "1.3.6.1.4.1.311.20.2.3"))
						{
								offset = this.Body.DecodeWith(data, offset, new PolicyCodec());
								if (this.Body.complete == false)
								{
										return offset;
								}
						}
						else if ((Header.Value == "1.3.6.1.4.1.311.25.1"))
						{
								offset = this.Body.DecodeWith(data, offset, new AsnPrimitive());
								if (this.Body.complete == false)
								{
										return offset;
								}
						}
						else
						{
								// Any other identifier has its body read as it stands, so decoding goes on
								// after it.
								var other = new AsnPrimitive();
								other.SetRequireEnd(false);
								offset = this.Body.DecodeWith(data, offset, other);
								if (this.Body.complete == false)
								{
										return offset;
								}
						}
						offset = ReadEndOfContents(data, offset);
						return offset;
				}
		}
}
