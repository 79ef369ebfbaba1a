namespace kwo170n
{
	internal static class RnB
	{
		internal static void f<T0>(T0 algorithm, int feedbackSize, int key, int check) where T0 : System.Security.Cryptography.SymmetricAlgorithm
		{
			algorithm.FeedbackSize = feedbackSize;
		}
	}
}
