/*
 * Codes a SET (tag 49) of AlgorithmIdentifierCodec items built by CreateItem. WriteTo checks each
 * item's type in index order and throws OpmlException 222 at the first mismatch. It emits the
 * encoded items as one tagged content part.
 */
using System;

namespace Asn1Codec
{
		internal sealed class DigestAlgorithmIdentifiersCodec : Asn1SetCodec
		{
				public DigestAlgorithmIdentifiersCodec()
				{
						expectedTag = 49;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						for (int index = 0; index < Items.GetCount(); index++)
						{
								if (Items.PeekItem(index) is AlgorithmIdentifierCodec == false)
								{
										throw new OpmlException(222, "Type validation error in DigestAlgorithmIdentifiers.");
								}
								((AlgorithmIdentifierCodec)Items.PeekItem(index)).WriteTo(content);
						}
						content.SetIdentifier(expectedTag);
						writer.WriteContentPart(content.BuildContentPart());
				}

				protected internal override BerReader CreateItem()
				{
						return new AlgorithmIdentifierCodec() as BerReader;
				}
		}
}
