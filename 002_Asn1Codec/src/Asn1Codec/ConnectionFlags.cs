/*
 * Holds two integer constants, 0 for None and 1 for Enabled.
 */
namespace Asn1Codec
{
	internal sealed class ConnectionFlags
	{
		internal const int None = 0;
		internal const int Enabled = 1;
	}
}
