/*
 * Codes a SEQUENCE (tag 48) of SubjectAltNameCodec items made by CreateItem. WriteTo encodes them
 * in index order, throws OpmlException 222 at the first item of another type, and emits one tagged
 * content part.
 */
using System;

namespace Asn1Codec
{
	internal sealed class ExtensionsSetCodec : Asn1SetCodec
	{
		public ExtensionsSetCodec()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec writer)
		{
			var content = new BerCodec();
			for (int index = 0; index < Items.GetCount(); index++)
			{
				if (Items.PeekItem(index) is SubjectAltNameCodec == false)
				{
					throw new OpmlException(222, "Type validation error in Extensions.");
				}
				((SubjectAltNameCodec)Items.PeekItem(index)).WriteTo(content);
			}
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		protected internal override BerReader CreateItem()
		{
			return new SubjectAltNameCodec();
		}
	}
}
