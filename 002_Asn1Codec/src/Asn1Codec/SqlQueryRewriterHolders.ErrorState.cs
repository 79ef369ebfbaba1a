namespace Asn1Codec
{
	internal static partial class SqlQueryRewriterHolders
	{
		/// <summary>
		/// Holds the error a step left behind (an Exception), for a later look.
		/// </summary>
		internal sealed class ErrorState
		{
			internal object i;

			internal ErrorState()
			{
			}
		}
	}
}
