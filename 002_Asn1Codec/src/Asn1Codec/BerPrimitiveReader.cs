namespace Asn1Codec
{
	/// <summary>
	/// An element read whole whatever its tag (no tag check), and written back under the tag read:
	/// the BER reader form of AsnConstructed, for fields such as the CRLs of signed data and the
	/// unsigned attributes of a signer.
	/// </summary>
	internal sealed class BerPrimitiveReader : BerReader
	{
		public BerPrimitiveReader()
		{
			SetRequireEnd(false);
		}

		protected internal override void OnContentRead()
		{
			CaptureTag();
		}
	}
}
