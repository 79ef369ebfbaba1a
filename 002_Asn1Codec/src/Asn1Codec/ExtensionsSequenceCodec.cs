using System;

namespace Asn1Codec
{
		/// <summary>
		/// SEQUENCE OF extension entries (tag 48, not SET); any item that is not an
		/// ExtensionListCodec throws code 222.
		/// </summary>
		internal sealed class ExtensionsSequenceCodec : Asn1SetCodec
		{
				public ExtensionsSequenceCodec()
				{
						expectedTag = 48;
				}

				public override void WriteTo(BerCodec writer)
				{
						var content = new BerCodec();
						for (int index = 0; index < M.GetCount(); index++)
						{
								if (M.PeekItem(index) is ExtensionListCodec == false)
								{
										throw new OpmlException(222, "Type validation error in Extensions.");
								}
								((ExtensionListCodec)M.PeekItem(index)).WriteTo(content as BerCodec);
						}
						(content as BerCodec).SetIdentifier(expectedTag);
						writer.WriteContentPart((content as BerCodec).BuildContentPart());
				}

				protected internal override BerReader CreateItem()
				{
						return new ExtensionListCodec() as BerReader;
				}

				/// <summary>
				/// State holder with no behaviour of its own here.
				/// </summary>
				internal sealed class ExtensionRecord
				{
						internal TextCodec2 Subject;
						internal int Flags;
						internal string Name;
						internal bool IsRequired;
						internal bool IsPresent;
						internal byte[] RawBytes;
						internal long Length;
						internal int Count;
						internal bool HasValue;
						internal bool IsValid;
						internal string Text;
						internal StreamAdapter Issuer;
						internal StreamAdapter Owner;
						internal IPayloadSink Signature;
						internal bool IsEnabled;
						internal bool IsSealed;
						internal bool IsDirty;
				}
		}
}
