namespace Asn1Codec
{
	/// <summary>
	/// PKCS#12 SafeContents: a SEQUENCE OF SafeBag (the contents of each authenticated-safe entry).
	/// </summary>
	internal sealed class SafeContentsCodec : Asn1SetCodec
	{
		public SafeContentsCodec()
		{
			expectedTag = 48;
		}

		public override void WriteTo(BerCodec writer)
		{
			BerCodec content = new BerCodec();
			for (int i = 0; i < Items.GetCount(); i++)
			{
				// Any item of another type aborts the whole encoding, and nothing is written.
				if (!(Items.PeekItem(i) is SafeBag))
				{
					throw new OpmlException(222, "Type validation error in SafeContents.");
				}
				((SafeBag)Items.PeekItem(i)).WriteTo(content);
			}
			content.SetIdentifier(expectedTag);
			writer.WriteContentPart(content.BuildContentPart());
		}

		/// <summary>Every decoded element is read as a SafeBag.</summary>
		protected internal override BerReader CreateItem()
		{
			return new SafeBag();
		}
	}
}
