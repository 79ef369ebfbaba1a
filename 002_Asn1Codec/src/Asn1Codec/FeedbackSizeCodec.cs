/*
 * Gives SubjectPublicKeyCoder's coding its own type, adding nothing to it.
 */
namespace Asn1Codec
{
	internal sealed partial class FeedbackSizeCodec : SubjectPublicKeyCoder
	{
		public FeedbackSizeCodec()
		{
		}

	}
}
