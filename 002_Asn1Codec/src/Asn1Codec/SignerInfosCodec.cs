/*
 * Codes a SET (tag 49) of SignerInfoCodec items made by CreateItem. WriteTo encodes them in index
 * order, throws OpmlException 222 at the first item of another type, and emits one tagged content
 * part.
 */
using System;

namespace Asn1Codec
{
		internal sealed class SignerInfosCodec : Asn1SetCodec
		{
				public SignerInfosCodec()
				{
						expectedTag = 49;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						for (int index = 0; index < Items.GetCount(); index++)
						{
								if (Items.PeekItem(index) is SignerInfoCodec == false)
								{
										throw new OpmlException(222, "Type validation error in SignerInfos.");
								}
								((SignerInfoCodec)Items.PeekItem(index)).WriteTo(content);
						}
						content.SetIdentifier(expectedTag);
						writer.WriteContentPart(content.BuildContentPart());
				}

				protected internal override BerReader CreateItem()
				{
						return new SignerInfoCodec() as BerReader;
				}
		}
}
