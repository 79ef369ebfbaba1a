
namespace Asn1Codec
{
	internal sealed partial class FeedbackSizeCodec
	{
		internal static int GetFeedbackSize<T0>(T0 algorithm, short key1, short key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.FeedbackSize;
		}
	}
}
