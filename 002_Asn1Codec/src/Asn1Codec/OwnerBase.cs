namespace Asn1Codec
{
	/// <summary>
	/// The owner a TextCodec2 reports its progress to (in percent) while it encodes or decodes.
	/// </summary>
	internal interface OwnerBase
	{
		void M(int percent);
	}
}
