namespace Asn1Codec
{
	internal sealed partial class Block8KeyedTransform
	{
		/// <summary>
		/// Holds the listener's server component; M stays null until the owner assigns it.
		/// </summary>
		internal sealed class PlaceholderCw
		{
			internal GatewayClient M;

			internal PlaceholderCw()
			{
			}
		}
	}
}
