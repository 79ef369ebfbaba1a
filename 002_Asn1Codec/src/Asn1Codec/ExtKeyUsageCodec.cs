/*
 * Codes a SEQUENCE (tag 48) of AsnSequenceBase items created by CreateItem. WriteTo encodes them
 * in index order, throws OpmlException 222 at the first item of another type, and emits the result
 * as one tagged content part.
 */
using System;

namespace Asn1Codec
{
		internal sealed partial class ExtKeyUsageCodec : Asn1SetCodec
		{
				public ExtKeyUsageCodec()
				{
						expectedTag = 48;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						for (int index = 0; index < Items.GetCount(); index++)
						{
								if (Items.PeekItem(index) is AsnSequenceBase == false)
								{
										throw new OpmlException(222, "Type validation error in ExtKeyUsage.");
								}
								((AsnSequenceBase)Items.PeekItem(index)).WriteTo(content);
						}
						content.SetIdentifier(expectedTag);
						writer.WriteContentPart(content.BuildContentPart());
				}

				protected internal override BerReader CreateItem()
				{
						return new AsnSequenceBase();
				}
		}
}
