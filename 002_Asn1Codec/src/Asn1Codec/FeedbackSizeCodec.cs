namespace Asn1Codec
{
	/// <summary>
	/// Coding is inherited; GetFeedbackSize returns the algorithm's FeedbackSize and ignores its
	/// short arguments.
	/// </summary>
	internal sealed class FeedbackSizeCodec : SubjectPublicKeyCoder
	{
		public FeedbackSizeCodec()
		{
		}

		internal static int GetFeedbackSize<T0>(T0 algorithm, short key1, short key2) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			return algorithm.FeedbackSize;
		}
	}
}
